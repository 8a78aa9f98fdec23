/*
 * Runs the time-limited bundle offer popup and keeps its state in Backend keys. BundleOnSale holds
 * the current tier, clamped at 4 by SendEvent, and BundleEnd holds a 24-hour deadline.
 * BundleCooldown starts a 12-hour pause, and DisableBundles hides the offer for a time. Show lets
 * each BundleSlot decide whether it is on sale and logs show events. SendEvent records purchases
 * and moves the tier up. Closing an expired offer needs a confirmation that moves the tier down or
 * starts the cooldown. Init is called repeatedly: it counts down the delay after a purchase and,
 * on its first call, clears an expired cooldown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BundleOnSale : MonoBehaviour
{
  public static BundleOnSale instance;
  public Button close;
  public RectTransform frame;
  public List<BundleSlot> bundles;
  private CanvasGroup cg;
  private bool finalOffer;
  private float t;
  private bool closeWindow;
  private bool init;
  /// <summary>
  /// Seconds left until DisableBundles is cleared after a purchase; SendEvent sets it to 30 and
  /// Init counts it down by deltaTime.
  /// </summary>
  private float delayDisableBundles;
  [HideInInspector]
  public string placement;

  public void Init()
  {
    if ((double) this.delayDisableBundles > 0.0)
    {
      this.delayDisableBundles -= Time.deltaTime;
      if ((double) this.delayDisableBundles <= 0.0)
        Backend.DeleteKey("DisableBundles");
    }
    // Everything below runs only on the first call.
    if (this.init)
      return;
    Backend.DeleteKey("DisableBundles");
    this.init = true;
    if (!Backend.HasKey("BundleCooldown"))
      return;
    // The cooldown time is a binary DateTime string; once 12 hours have passed, the cooldown and
    // deadline are removed so offers can come back.
    if ((Backend.currentTime - DateTime.FromBinary(long.Parse(Backend.GetString("BundleCooldown", "")))).TotalHours >= 12.0)
    {
      Backend.DeleteKey("BundleEnd");
      Backend.DeleteKey("BundleCooldown");
    }
  }

  private void Start()
  {
    BundleOnSale.instance = this;
    if ((UnityEngine.Object) this.frame != (UnityEngine.Object) null)
      this.cg = this.frame.GetComponent<CanvasGroup>();
    if ((UnityEngine.Object) this.close != (UnityEngine.Object) null)
    {
      this.close.onClick.AddListener((UnityAction) (() =>
      {
        // finalOffer is latched by Update when any slot's deadline has passed; closing then needs
        // the player to confirm in a message box.
        if (this.finalOffer)
        {
          GameField.instance.messageBox.Show("notification_shop_header", "offerexpire", (UnityAction) (() =>
          {
            // Adds one to the cycle count for the current tier, then steps the tier down by one.
            // If it reaches 0, the cooldown starts and the tier resets to 1; otherwise BundleEnd
            // is removed so the next Show starts a fresh 24 hours. Example: tier 3 becomes 2 and
            // BundleEnd is deleted.
            int num1 = Backend.GetInt("BundleKitShowId" + (object) Backend.GetInt("BundleOnSale", 0), 0);
            Backend.SetInt("BundleKitShowId" + (object) Backend.GetInt("BundleOnSale", 0), num1 + 1);
            if (Backend.GetInt("BundleOnSale", 0) > 0)
              Backend.SetInt("BundleOnSale", Backend.GetInt("BundleOnSale", 0) - 1);
            if (Backend.GetInt("BundleOnSale", 0) == 0)
            {
              Backend.SetString("BundleCooldown", Backend.currentTime.ToBinary().ToString());
              Backend.SetInt("BundleOnSale", 1);
            }
            else
              Backend.DeleteKey("BundleEnd");
            this.closeWindow = true;
            // With DisableBundles set, CanShow returns false, so the bundleOnSales object is
            // hidden below until Init clears the key.
            Backend.SetInt("DisableBundles", 1);
            if (GameField.instance.bundleOnSales.gameObject.activeSelf)
              GameField.instance.bundleOnSales.gameObject.SetActive(this.CanShow());
            GameField.instance.Sfx("window", 1f);
            GameField.instance.Sfx("btn", 1f);
            this.Close();
          }), true, true, null);
        }
        else
        {
          this.Close();
          this.closeWindow = true;
          GameField.instance.Sfx("window", 1f);
          GameField.instance.Sfx("btn", 1f);
        }
      }));
    }
    // The window starts hidden only when a close button is assigned.
    if (!((UnityEngine.Object) this.close != (UnityEngine.Object) null))
      return;
    this.gameObject.SetActive(false);
  }

  public void Close()
  {
    if (GameField.instance.bundleOnSales.gameObject.activeSelf)
      GameField.instance.bundleOnSales.gameObject.SetActive(this.CanShow());
    this.closeWindow = true;
  }

  public bool CanShow()
  {
    // False while disabled or cooling down, or while none of SKBuy1, SKBuy2 or SKFinish equals 1;
    // otherwise true while the tier is at most 4.
    if (Backend.HasKey("DisableBundles") || Backend.HasKey("BundleCooldown") || Backend.GetInt("SKBuy1", 0) != 1 && Backend.GetInt("SKBuy2", 0) != 1 && Backend.GetInt("SKFinish", 0) != 1)
      return false;
    return Backend.GetInt("BundleOnSale", 0) <= 4;
  }

  public void SendEvent(bool buy, string id)
  {
    // Number of times the current tier's offer has cycled; it is used in event labels and show
    // keys.
    int num = Backend.GetInt("BundleKitShowId" + (object) Backend.GetInt("BundleOnSale", 0), 0);
    if (buy)
    {
      Backend.DeleteKey("BundleEnd");
      Backend.SetInt("DisableBundles", 1);
      this.delayDisableBundles = 30f;
      Backend.SetInt("BundleKitShowId" + (object) Backend.GetInt("BundleOnSale", 0), num + 1);
      // A purchase moves the tier up by one; past 4 it is clamped to 4 and the cooldown starts, so
      // buying at tier 4 ends the run.
      Backend.SetInt("BundleOnSale", Backend.GetInt("BundleOnSale", 0) + 1);
      if (Backend.GetInt("BundleOnSale", 0) > 4)
      {
        Backend.SetInt("BundleOnSale", 4);
        Backend.SetString("BundleCooldown", Backend.currentTime.ToBinary().ToString());
      }
      if (GameField.instance.bundleOnSales.gameObject.activeSelf)
        GameField.instance.bundleOnSales.gameObject.SetActive(this.CanShow());
    }
    if (!buy)
    {
      int key = Backend.GetInt("BundleOnSale", 0);
      // A show event is sent only once for each tier and cycle pair, remembered under
      // BundleShow{tier}_{num}.
      if (Backend.HasKey("BundleShow" + key.ToString() + "_" + num.ToString()))
        return;
      Backend.SetInt("BundleShow" + key.ToString() + "_" + num.ToString(), 1);
    }
    // The label uses num+1, so the first cycle reads 1.
    GameEvents.Event(!buy ? "offer_show" : "offer_purch", LocalizedString.Localize(id, false) + " " + (num + 1).ToString(), id, LocalizedString.Localize(id, false));
  }

  public void Show(string _placement)
  {
    if (!this.CanShow())
    {
      this.gameObject.SetActive(false);
    }
    else
    {
      bool flag = false;
      // The first show with no deadline sets the tier to 1 if it is unset and sets a deadline 24
      // hours ahead.
      if (!Backend.HasKey("BundleEnd"))
      {
        if (Backend.GetInt("BundleOnSale", 0) == 0)
          Backend.SetInt("BundleOnSale", 1);
        Backend.SetString("BundleEnd", Backend.currentTime.AddHours(24.0).ToBinary().ToString());
      }
      this.gameObject.SetActive(true);
      foreach (BundleSlot bundle in this.bundles)
      {
        if (bundle.Show())
        {
          bundle.gameObject.SetActive(true);
          this.SendEvent(false, ((UnityEngine.Object) bundle).name);
          flag = true;
        }
        else
          bundle.gameObject.SetActive(false);
      }
      // If no slot is on sale, the window hides again right away.
      if (!flag)
      {
        this.gameObject.SetActive(false);
      }
      else
      {
        this.finalOffer = false;
        this.placement = _placement;
        this.closeWindow = false;
        this.t = 0.0f;
        if ((UnityEngine.Object) this.cg != (UnityEngine.Object) null)
          this.cg.alpha = 0.0f;
        GameField.instance.Sfx("window", 1f);
      }
    }
  }

  private void Update()
  {
    // finalOffer is only set to true here; only Show resets it.
    foreach (BundleSlot bundle in this.bundles)
    {
      if (bundle.finalOffer)
        this.finalOffer = true;
    }
    if ((UnityEngine.Object) this.frame != (UnityEngine.Object) null)
    {
      this.frame.transform.localScale = Vector3.one * (1.5f * GameField.easeInOutBack(this.t) + 1.3f) * 0.5f;
      this.cg.alpha = this.t * 2f;
    }
    if (this.closeWindow)
    {
      this.t -= Time.deltaTime * 2f;
      if ((double) this.t >= 0.0)
        return;
      this.gameObject.SetActive(false);
      this.t = 0.0f;
    }
    else
    {
      this.t += Time.deltaTime * 2f;
      if ((double) this.t <= 0.899999976158142)
        return;
      this.t = 0.9f;
    }
  }
}
