/*
 * One bundle card that shows its sale look only when its bundleId matches the current BundleOnSale
 * tier and no cooldown is running. Show refreshes the CheckBundleItem children, picks the look and
 * returns whether the card is on sale. Update runs the countdown only in the sale look and sets
 * finalOffer once BundleEnd has passed, and BundleOnSale reads that flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BundleSlot : MonoBehaviour
{
  public int bundleId;
  /// <summary>
  /// Collected in Start, or in Show if Show runs before Start.
  /// </summary>
  private CheckBundleItem[] slots;
  public GameObject saleFrame;
  public GameObject buttonSale;
  public GameObject buttonNormal;
  public Text timer;
  [HideInInspector]
  public bool finalOffer;

  private void Start()
  {
    this.slots = this.GetComponentsInChildren<CheckBundleItem>();
  }

  public void Close()
  {
  }

  public bool Show()
  {
    if (this.slots == null)
      this.slots = this.GetComponentsInChildren<CheckBundleItem>();
    this.finalOffer = false;
    foreach (CheckBundleItem slot in this.slots)
      slot.UpdateSlot();
    this.saleFrame.SetActive(false);
    this.buttonSale.SetActive(false);
    this.buttonNormal.SetActive(true);
    // Example: bundleId 2 is on sale only while BundleOnSale equals 2 and BundleCooldown is
    // absent.
    if (Backend.HasKey("BundleOnSale") && Backend.GetInt("BundleOnSale", 0) == this.bundleId && !Backend.HasKey("BundleCooldown"))
    {
      this.saleFrame.SetActive(true);
      this.buttonSale.SetActive(true);
      this.buttonNormal.SetActive(false);
    }
    return this.buttonSale.activeSelf;
  }

  public void Update()
  {
    if (!this.buttonSale.activeSelf || !Backend.HasKey("BundleEnd"))
      return;
    DateTime binary = DateTime.FromBinary(long.Parse(Backend.GetString("BundleEnd", "")));
    TimeSpan timeSpan = binary - Backend.currentTime;
    // After the deadline, finalOffer stays true and the timer blinks until the next Show.
    if (DateTime.Compare(binary, Backend.currentTime) <= 0)
    {
      timeSpan = TimeSpan.Zero;
      this.finalOffer = true;
      this.timer.color = (int) ((double) Time.time * 2.0) % 2 == 0 ? Color.white : Color.red;
    }
    // Same thresholds as the bank timer: seconds under a minute, hours and minutes under a day,
    // otherwise days and hours.
    if (timeSpan.TotalMinutes < 1.0)
    {
      this.timer.text = timeSpan.Seconds.ToString("D2") + LocalizedString.Localize("sshort");
    }
    else
    {
      if (timeSpan.TotalHours < 24.0)
      {
        this.timer.text = timeSpan.Hours.ToString() + LocalizedString.Localize("hshort") + " " + timeSpan.Minutes.ToString("D2") + LocalizedString.Localize("mshort");
        return;
      }
      this.timer.text = timeSpan.Days.ToString() + LocalizedString.Localize("dshort") + " " + timeSpan.Hours.ToString("D2") + LocalizedString.Localize("hshort");
    }
  }
}
