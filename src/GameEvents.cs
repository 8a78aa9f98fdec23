/*
 * Maps named gameplay events to dictionaries of string parameters and fills shared context into
 * them. Event branches on the event name, builds a dictionary from up to three positional
 * parameters, and usually passes it to AddPlaceName. AddPlaceName adds only keys that are still
 * missing: time, location name, event name and week, level, and the current shop placement. Board
 * state comes from GameField.instance, and stored values come from Backend and PlayerPrefs.
 * Purchase placement is shared static state: FillPurchasePlacement records it, and the offer_purch
 * branch reads it and then clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameEvents : MonoBehaviour
{
	/// <summary>
	/// Not assigned in this class; offer_purch copies whatever it holds into TRANSACTION_ID.
	/// </summary>
	public static string transactionID;
	/// <summary>
	/// Set by FillPurchasePlacement; offer_purch uses it only when it is non-empty and then resets
	/// it.
	/// </summary>
	public static string purchasePlacement;
	
	/// <summary>
	/// A non-empty boardPrefix means an event board is active, so the result switches to
	/// event_progress; a given dictionary is enriched first.
	/// </summary>
	public static string GetProgressPrefix(Dictionary<string, string> dict = null)
	{
		if (dict != null)
		{
			AddPlaceName(dict);
		}
		
		if (GameField.instance != null && !string.IsNullOrEmpty(GameField.instance.boardPrefix))
		{
			return "event_progress";
		}
		return "progress";
	}
	
	public static string GetAdjustProgressPrefix()
	{
		if (GameField.instance != null && !string.IsNullOrEmpty(GameField.instance.boardPrefix))
		{
			return "7b7f9m";
		}
		return "sa1af3";
	}
	
	public static void FillPurchasePlacement() => purchasePlacement = GetActivePlacement();

	/// <summary>
	/// What param, param2 and param3 mean depends on the branch; names with no branch of their own
	/// fall to the last else, which records only param.
	/// </summary>
	public static void Event(string ev, string param = "", string param2 = "", string param3 = "")
	{
		if (ev == "gen")
		{
		}
		else if (ev == "meta")
		{
		}
		else if (ev == "spend_ticket")
		{
		}
		else if (ev == "rv_error")
		{
		}
		else if (ev == "it_error")
		{
		}
		else if (ev == "offer_show")
		{
		}
		else if (ev == "offer_purch")
		{
			// Caller values go in first, so AddPlaceName fills only the keys still missing.
			Dictionary<string, string> dict = new Dictionary<string, string>();	
			dict.Add("Status", "purch");
			dict.Add("sku", param2);
			dict.Add("OfferId", param);
			dict.Add("TRANSACTION_ID", transactionID);
			if (!string.IsNullOrEmpty(purchasePlacement))
			{
				dict.Add("Placement", purchasePlacement);
			}
			if (!string.IsNullOrEmpty(param3))
			{
				dict.Add("ProductId", param3);
			}
			AddPlaceName(dict);
			// Placement comes either from purchasePlacement or from AddPlaceName's window check;
			// only bank counts as main, and anything else, including no placement, is popup.
			if (dict.ContainsKey("Placement") && dict["Placement"] == "bank")
			{
				dict.Add("type", "main");
			}
			else
			{
				dict.Add("type", "popup");
			}
			
			// Cleared so that the next purchase does not inherit this placement.
			purchasePlacement = "";
		}
		else if (ev == "event_start")
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			// For weekly events a week number is appended, e.g. fair in week 3 becomes "fair 3".
			dict.Add("event_name", param + GetEventWeek(param));
			dict.Add("event_seq", param2);
			AddPlaceName(dict);
		}
		else if (ev == "event_end")
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("event_name", param + GetEventWeek(param));
			dict.Add("event_exp", param2);
			dict.Add("event_seq", param3);
			AddPlaceName(dict);
		}
		else if (ev == "get_hard")
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("value", param);
			if (!string.IsNullOrEmpty(param2))
			{
				dict.Add("Placement", param2);
			}
			AddPlaceName(dict);
		}
		else if (ev == "spend_hard")
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("value", param);
			if (!string.IsNullOrEmpty(param2))
			{
				dict.Add("Placement", param2);
			}
			AddPlaceName(dict);
		}
		else if (ev == "item")
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("item", param);
			dict.Add("item_lvl", param2);
			dict.Add("gen", param3);
		}
		else if (ev == "rv_finish")
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			                
			int rvCount = Backend.GetInt("rv_finish") + 1;
			Backend.SetInt("rv_finish", rvCount);

			var firstDay = false;
			if (Backend.HasKey("GameStart"))
			{
				// GameStart holds a DateTime.ToBinary value stored as a string; firstDay is true
				// within 24 hours of it, measured against Backend.currentTime.
				DateTime gameStarted = DateTime.FromBinary(long.Parse(Backend.GetString("GameStart", "")));
				if ((Backend.currentTime - gameStarted).TotalHours < 24)
				{
					firstDay = true;
				}
			}
			
			Dictionary<string, string> pars = new Dictionary<string, string>();
			pars.Add("ad_placement", param);
			AddPlaceName(pars);
			
			// Requires GameField.instance to exist; AddPlaceName, by contrast, checks it for null.
			GameField.instance.RvFinish();
		}
		else if (ev == "tutorial")
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("step", param);
			dict.Add("time", Backend.GetInt("TimerTotal").ToString());
		}
		else if (ev == "it_finish")
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("time", Backend.GetInt("TimerTotal").ToString());
			
			GameField.instance.ItFinish();
		}
		else if (ev == "status")
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("status", param);
			dict.Add("place_name", param);
			dict.Add("time", Backend.GetInt("TimerTotal").ToString());
		}
		else if (ev == "levelcomplete")
		{
		}
		else if (ev == "levelstart")
		{
		}
		else if (ev == "casecomplete")
		{
		}
		else if (ev == "quest")
		{
			// param packs quest;status;customer;customer_lvl;order;reward. Empty entries are
			// dropped, so in "q7;;bob" bob shifts into status.
			string[] p = param.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
			if (p.Length == 0) return;
			
			Dictionary<string, string> dict = new Dictionary<string, string>();
			if (p.Length >= 1) dict.Add("quest", p[0]);
			if (p.Length >= 2) dict.Add("status", p[1]);
			if (p.Length >= 3) dict.Add("customer", p[2]);
			if (p.Length >= 4) dict.Add("customer_lvl", p[3]);
			if (p.Length >= 5) dict.Add("order", p[4]);
			if (p.Length >= 6) dict.Add("reward", p[5]);
			AddPlaceName(dict);
			
			Dictionary<string, string> doneDict = new Dictionary<string, string>();
			// Quest is added only when status is done; doneDict still receives the context keys
			// either way.
			if (p.Length >= 2 && p[1] == "done")
			{
				doneDict.Add("Quest", p[0]);
			}
			AddPlaceName(doneDict);
		}
		else if (ev == "event_progress")
		{
			// The fields are event_name;event_seq;level;status;reward, and later fields shift the
			// same way when one is empty.
			string[] p = param.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
			if (p.Length == 0) return;
			
			Dictionary<string, string> dict = new Dictionary<string, string>();
			if (p.Length >= 1) dict.Add("event_name", p[0] + GetEventWeek(p[0]));
			if (p.Length >= 2) dict.Add("event_seq", p[1]);
			if (p.Length >= 3) dict.Add("level", p[2]);
			if (p.Length >= 4) dict.Add("status", p[3]);
			if (p.Length >= 5) dict.Add("reward", p[4]);
			AddPlaceName(dict);
		}
		else if (ev == "cell")
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("cell", param);
		}
		else if (ev == "level")
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("level", param);
		}
		else
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("param", param);
		}
	}
	
	/// <summary>
	/// Returns a leading space plus the week, e.g. 2 gives " 2"; it is empty when the week is zero
	/// or less.
	/// </summary>
	public static string GetEventWeek(string param)
	{
		var week = GetEventWeekNoPrefix(param);
		if (week > 0)
		{
			return " " + week.ToString();
		}
		
		return "";
	}
	
	/// <summary>
	/// Counts whole weeks since the event's fixed start in local time, ignoring case in the name.
	/// The cast truncates, so 20 days gives 2, and days before the start give zero or less. Unknown
	/// names give 0.
	/// </summary>
	public static int GetEventWeekNoPrefix(string param)
	{
		if (param.ToLower() == "fair")
		{
			System.DateTime now = System.DateTime.Now;
			System.DateTime eventStart = new System.DateTime(2021, 11, 1);
			return (int)((now - eventStart).TotalDays / (7));
		}
			
		if (param.ToLower() == "christmas")
		{
			System.DateTime now = System.DateTime.Now;
			System.DateTime eventStart = new System.DateTime(2021, 12, 23);
			return (int)((now - eventStart).TotalDays / (7));
		}
		
		return 0;
	}
	
	/// <summary>
	/// Checks windows in priority order and returns the first one open. The energy, bank and
	/// starter kit windows must be assigned, while the two bundles may be null. An empty result
	/// means no shop window is open.
	/// </summary>
	public static string GetActivePlacement()
	{
		if (GameField.instance.energyWindow.gameObject.activeSelf) 
		{
			return "energy";
		}
		
		if (GameField.instance.bankWindow1.gameObject.activeSelf)
		{
			return "bank";
		}
		
		if (GameField.instance.starterKit.gameObject.activeSelf) 
		{
			return "starter_kit";
		}
		
		if (GameField.instance.bundleOnSale != null && GameField.instance.bundleOnSale.gameObject.activeSelf) 
		{
			return "bundle";
		}
		
		if (GameField.instance.eventBundleOnSale != null && GameField.instance.eventBundleOnSale.gameObject.activeSelf) 
		{
			return "event_bundle";
		}

		return "";
	}
	
	/// <summary>
	/// Keys the caller already set are kept. Without GameField.instance, only time is added.
	/// </summary>
	public static void AddPlaceName(Dictionary<string, string> dict)
	{
		if (!dict.ContainsKey("time"))
		{
			dict.Add("time", Backend.GetInt("TimerTotal").ToString());
		}
		
		if (GameField.instance != null)
		{
			var activeLocation = Backend.GetInt(GameField.instance.boardPrefix + "ActiveLocation");
			// The stored location index is kept per board through boardPrefix; an out-of-range
			// index just leaves out place_name.
			if (activeLocation >= 0 && activeLocation < GameField.instance.locations.Length)
			{
				var location = GameField.instance.locations[Backend.GetInt(GameField.instance.boardPrefix + "ActiveLocation")];
				if (!dict.ContainsKey("place_name")) dict.Add("place_name", location.name);
			}
			
			if (!string.IsNullOrEmpty(GameField.instance.boardPrefix) && !dict.ContainsKey("event_name"))
			{
				dict.Add("event_name", GameField.instance.boardPrefix.ToLower() + GetEventWeek(GameField.instance.boardPrefix));
				if (GameField.instance.boardPrefix.ToLower() == "fair")
				{
					// The first week seen is stored once, and first_time stays true while the
					// current week matches it: a start in week 3 gives true in week 3 and false
					// from week 4.
					if (!Backend.HasKey("fair_started_at"))
					{
						Backend.SetInt("fair_started_at", GetEventWeekNoPrefix(GameField.instance.boardPrefix));
					}
					
					if (Backend.GetInt("fair_started_at") == GetEventWeekNoPrefix(GameField.instance.boardPrefix))
					{
						dict.Add("first_time", "true");
					}
					else
					{
						dict.Add("first_time", "false");
					}
					dict.Add("event_seq", Backend.GetInt("event_1_num").ToString());
				}
				if (GameField.instance.boardPrefix.ToLower() == "christmas")
				{
					if (!Backend.HasKey("christmas_started_at"))
					{
						Backend.SetInt("christmas_started_at", GetEventWeekNoPrefix(GameField.instance.boardPrefix));
					}
					
					if (Backend.GetInt("christmas_started_at") == GetEventWeekNoPrefix(GameField.instance.boardPrefix))
					{
						dict.Add("first_time", "true");
					}
					else
					{
						dict.Add("first_time", "false");
					}
					dict.Add("event_seq", Backend.GetInt("event_2_num").ToString());
				}
			}
			
			if (!dict.ContainsKey("level"))
			{
				// On the main board the level is the stored Lvl plus one, so 0 reports 1. On event
				// boards it is experience in steps of 250, e.g. 1200 Exp gives 4.
				if (string.IsNullOrEmpty(GameField.instance.boardPrefix))
				{
					dict.Add("level", (PlayerPrefs.GetInt("Lvl") + 1).ToString());
				}
				else
				{
					dict.Add("level", (PlayerPrefs.GetInt(GameField.instance.boardPrefix + "Exp") / 250).ToString());
				}
			}
		
			if (!dict.ContainsKey("Placement"))
			{
				var placement = GetActivePlacement();
				if (!string.IsNullOrEmpty(placement))
				{
					dict.Add("Placement", placement);
				}
			}
		}
	}
}
