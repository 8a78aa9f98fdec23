/*
 * Runs the event board's bundle window through Backend keys. Init clears an expired cooldown. Show
 * starts the offer timer and opens the window when a slot can show. Update animates the window
 * open and shut through t. The close button either closes the window or, on a final offer, asks
 * for confirmation and uses up the bundle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The bundle offer window of the current event board, as BundleOnSale but keyed by the board's
// prefix: <eventName>BundleOnSale (the bundle on sale), <eventName>BundleEnd (its 24 hour timer) and
// <eventName>BundleCooldown (a 12 hour pause after the last bundle expires).
public class EventBundleOnSale : MonoBehaviour
{
	public static EventBundleOnSale instance;
	public Button close;
	public RectTransform frame;
	public List<EventBundleSlot> bundles;
	[HideInInspector]
	public string eventName = "";
	[HideInInspector]
	public string placement;
	private CanvasGroup cg;
	private bool finalOffer;
	private bool closeWindow;
	private bool init;
	private float t;

	/// <summary>
	/// Runs once per instance. The cooldown is stored as a DateTime.ToBinary string, and deleting
	/// it after 12 hours makes CanShow true again.
	/// </summary>
	public void Init(GameField gf)
	{
		if (init)
		{
			return;
		}
		init = true;
		eventName = gf.boardPrefix;
		if (Backend.HasKey(eventName + "BundleCooldown") && (Backend.currentTime - DateTime.FromBinary(long.Parse(Backend.GetString(eventName + "BundleCooldown", "")))).TotalHours >= 12.0)
		{
			Backend.DeleteKey(eventName + "BundleCooldown");
		}
	}

	private void Start()
	{
		instance = this;
		cg = frame.GetComponent<CanvasGroup>();
		close.onClick.AddListener(delegate ()
		{
			GameField.instance.Sfx("btn", 1f);
			if (!finalOffer)
			{
				Close();
				return;
			}
			// On a final offer, closing needs confirmation. The callback lowers the BundleOnSale
			// count, for example from 1 to 0; at zero or below it starts the cooldown and resets
			// the count to 1. It then deletes BundleEnd, so the next Show starts a fresh 24 hour
			// timer.
			GameField.instance.messageBox.Show("notification_shop_header", "offerexpire", delegate ()
			{
				Backend.SetInt(eventName + "BundleOnSale", Backend.GetInt(eventName + "BundleOnSale", 0) - 1);
				if (Backend.GetInt(eventName + "BundleOnSale", 0) <= 0)
				{
					Backend.SetString(eventName + "BundleCooldown", Backend.currentTime.ToBinary().ToString());
					Backend.SetInt(eventName + "BundleOnSale", 1);
				}
				Backend.DeleteKey(eventName + "BundleEnd");
				Close();
			}, true, true, null);
		});
		gameObject.SetActive(false);
	}

	private void Close()
	{
		// The board's regular bundle button stays visible only while no cooldown key exists.
		if (GameField.instance.bundleOnSales.gameObject.activeSelf)
		{
			GameField.instance.bundleOnSales.gameObject.SetActive(CanShow());
		}
		closeWindow = true;
		GameField.instance.Sfx("window", 1f);
	}

	public bool CanShow()
	{
		return !Backend.HasKey(eventName + "BundleCooldown");
	}

	public void Show(string _placement)
	{
		if (!CanShow())
		{
			return;
		}
		// The count and end time are set only when no offer is running, so reopening the window
		// keeps the same deadline.
		if (!Backend.HasKey(eventName + "BundleEnd"))
		{
			if (Backend.GetInt(eventName + "BundleOnSale", 0) == 0)
			{
				Backend.SetInt(eventName + "BundleOnSale", 1);
			}
			Backend.SetString(eventName + "BundleEnd", Backend.currentTime.AddHours(24.0).ToBinary().ToString());
		}
		gameObject.SetActive(true);
		bool any = false;
		foreach (EventBundleSlot bundle in bundles)
		{
			bundle.gameObject.SetActive(bundle.Show());
			any = any || bundle.gameObject.activeSelf;
		}
		// When no slot can show, the window shuts at once, without sound and without resetting the
		// animation.
		if (!any)
		{
			gameObject.SetActive(false);
			return;
		}
		placement = _placement;
		finalOffer = false;
		closeWindow = false;
		t = 0f;
		cg.alpha = 0f;
		GameField.instance.Sfx("window", 1f);
	}

	private void Update()
	{
		foreach (EventBundleSlot bundle in bundles)
		{
			// finalOffer latches true once any slot reports one; only Show clears it.
			if (bundle.finalOffer)
			{
				finalOffer = true;
			}
		}
		// t runs from 0 to 0.9 at twice real time, so opening or closing takes about 0.45 seconds.
		// Alpha is full once t reaches 0.5.
		frame.localScale = Vector3.one * (1.5f * GameField.easeInOutBack(t) + 1.3f) * 0.5f;
		cg.alpha = t * 2f;
		t += (closeWindow ? -Time.deltaTime : Time.deltaTime) * 2f;
		if (closeWindow && t < 0f)
		{
			gameObject.SetActive(false);
			t = 0f;
		}
		if (t > 0.9f)
		{
			t = 0.9f;
		}
	}
}
