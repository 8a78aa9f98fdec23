/*
 * Drives one bundle offer slot. Show refreshes each child CheckBundleItem and turns on the sale
 * frame when the event's stored on-sale bundle id equals bundleId and no cooldown key exists, then
 * returns whether the frame is on. Update runs every frame while the sale button is active and
 * counts down to the stored end time. Once that time has passed, it sets finalOffer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EventBundleSlot : MonoBehaviour {

	public int bundleId;

	public EventBundleOnSale eventBundle;

	CheckBundleItem[] slots;

	public GameObject saleFrame;

	public GameObject buttonSale;

	public Text timer;

	[HideInInspector]
	public bool finalOffer;

	void Start()
	{
		slots = GetComponentsInChildren<CheckBundleItem>();
	}

	public void Close() {}

	public bool Show(){
		// Show can be called before Start has filled slots, so the children are also looked up
		// here when needed.
		if(slots==null)
			slots = GetComponentsInChildren<CheckBundleItem>();
		
		finalOffer = false;

		foreach(CheckBundleItem cs in slots)
		{
			cs.UpdateSlot();
		}
		
		saleFrame.SetActive(false);
		buttonSale.SetActive(true);

		if(Backend.HasKey(eventBundle.eventName + "BundleOnSale")
		   && Backend.GetInt(eventBundle.eventName + "BundleOnSale",0) == bundleId
		   && !Backend.HasKey(eventBundle.eventName + "BundleCooldown"))
		{
			saleFrame.SetActive(true);
            buttonSale.SetActive(true);
		}

		return saleFrame.activeSelf;
	}

	public void Update()
	{
		if(!buttonSale.activeSelf || !Backend.HasKey(eventBundle.eventName + "BundleEnd"))
			return;

		// The end time is stored as a string holding the long from DateTime.ToBinary.
		DateTime br = DateTime.FromBinary(long.Parse(Backend.GetString(eventBundle.eventName + "BundleEnd","")));
		System.TimeSpan ts = br - Backend.currentTime;

		// Once expired, the timer holds at zero. (int)(Time.time*2) % 2 flips every half second,
		// so the text blinks between white and red.
		if(DateTime.Compare(br,Backend.currentTime) <= 0)
		{
			ts = TimeSpan.Zero;
			finalOffer = true;
			timer.color = ((int)(Time.time*2) % 2) == 0 ? Color.white : Color.red;
		}
		if(ts.TotalMinutes < 1)
		{
			timer.text = ts.Seconds.ToString("D2") + LocalizedString.Localize("sshort");
		}
		else if(ts.TotalHours < 24)
		{
			timer.text = ts.Hours.ToString() + LocalizedString.Localize("hshort") + " " + ts.Minutes.ToString("D2") + LocalizedString.Localize("mshort");
		}
		else
		{
			timer.text = ts.Days.ToString() + LocalizedString.Localize("dshort") + " " + ts.Hours.ToString("D2") + LocalizedString.Localize("hshort");
		}

	}

}
