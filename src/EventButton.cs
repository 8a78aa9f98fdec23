/*
 * Shows and runs a weekly event button. Every 0.2 seconds, Update asks ThisWeekEvent, via
 * CurrentWeek, whether this is an event week and asks EventProgress whether the event window is
 * open. It then toggles the button and its active or inactive look, may pop up theFair, and writes
 * a countdown to the end or to the next start. ShowFair passes theFair callbacks that count each
 * week's first start and load the event scene. Pausing the app schedules start or end
 * notifications from the same window.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class EventButton : MonoBehaviour {

	public string eventName;

	public string eventScene;

	public string boardPrefix;

	public int weekNo;

	//max number of weeks
	public static int maxWeeks = 1;

    public string excludeWeeks;

    public string runOnWeeks;

    public bool showWhenPlaying;

	public bool showWhenActiveOnly;

	public bool disablePopup;

	public bool inEventButton;

	//notification will be sent immediately
	public static bool sendNotificationASAP = false;

	//clear these keys in case of disabling
	public string[] keysToClear;

	public GameObject active;

	public GameObject inactive;

	public TheFair theFair;

	/// <summary>
	/// Shared by every EventButton and set to true only in this class; once it is set, the second
	/// popup branch in Update stops opening theFair for all of them.
	/// </summary>
	public static bool theFairEventShown;

	Vector3 defaultScale;
    public Button button;
	public Text timer;
	public Text timerto;

	/// <summary>
	/// Seconds until Update's next refresh pass; it starts at 0, so the first pass runs on the
	/// first frame after server time arrives.
	/// </summary>
	float timerUpdate;
	Calendar calendar;
	CalendarWeekRule CWR;

	void ShowFair()
	{
		// No popup while the tutorial object is active.
		if(Tutorial.instance.gameObject.activeSelf)
			return;
		
		theFair.Show(GameField.instance, 
		             () => {
						 // First callback for theFair.Show. The first time it runs in a given
						 // week, keyed by "event_1_" or "event_2_" plus the week number, it raises
						 // that event's run counter and logs event_start with it. It loads
						 // eventScene either way.
						 int weekOfYear = CurrentWeek();
						 if(boardPrefix == "Fair" && !Backend.HasKey("event_1_" + weekOfYear))
						 {
							 Backend.SetInt("event_1_" + weekOfYear, 1);
							 int event_num = Backend.GetInt("event_1_num", 0) + 1;
							 Backend.SetInt("event_1_num", event_num);
							 GameEvents.Event("event_start", "fair", event_num.ToString());
						 }

						 if(boardPrefix == "Christmas" && !Backend.HasKey("event_2_" + weekOfYear))
						 {
							 Backend.SetInt("event_2_" + weekOfYear, 1);
							 int event_num = Backend.GetInt("event_2_num", 0) + 1;
							 Backend.SetInt("event_2_num", event_num);
							 GameEvents.Event("event_start", "christmas", event_num.ToString());
						 }

						 Backend.instance.LoadScene(eventScene);
					 }, 
					 () => {
						 // The second callback returns to the "game" scene only when theFair was
						 // opened in onlyClose mode.
						 if(theFair.onlyClose)
							 Backend.instance.LoadScene("game");
					 }
		);
	}

	void Awake()
	{
		// Week numbers use the invariant culture's calendar and week rule, so they do not depend
		// on the device locale.
		CultureInfo ci = CultureInfo.InvariantCulture;
		calendar = ci.Calendar;
		CWR = ci.DateTimeFormat.CalendarWeekRule;

		// Hidden until Update, after server time is received, decides whether to show it.
		button.gameObject.SetActive(false);
		defaultScale = transform.localScale;
	}

    void Start()
    {
        // Remote config values override these fields, and the inspector values act as the
        // defaults.
        excludeWeeks = Backend.RemoteGetString(eventScene + "ExcludeWeeks", excludeWeeks);
        runOnWeeks = Backend.RemoteGetString(eventScene + "RunOnWeeks", runOnWeeks);

		// Buttons shown during play shrink to 80% when the width-to-height ratio exceeds 0.7, e.g.
		// 1080x1440 gives 0.75.
		if(showWhenPlaying && ((float)Camera.main.pixelWidth/(float)Camera.main.pixelHeight) > 0.7f)
			transform.localScale = defaultScale * 0.8f;

		button.onClick.AddListener(
                () => {
					if(theFair != null)
					{
	                    ShowFair();
					}
                });
    }

	/// <summary>
	/// Without a stored EventActiveStart, the event runs each weekend. Monday to Thursday it is
	/// off, and timeStart is the midnight that ends Thursday. Friday to Sunday it is on, and
	/// timeEnd is the midnight that ends Sunday. Example: Tuesday 14:30 plus 2 days, 9 hours and 30
	/// minutes gives Friday 00:00; seconds are not cleared.
	/// </summary>
	public static bool EventProgress(out DateTime timeStart, out DateTime timeEnd) {
		bool progress = false;
		
		timeStart = Backend.currentTime;
		timeEnd = Backend.currentTime;

		// A stored start replaces the weekday rule: the event lasts three days from that start,
		// and timeStart is simply now.
		if (Backend.HasKey("EventActiveStart")) {
			DateTime time = DateTime.FromBinary(long.Parse(Backend.GetString("EventActiveStart","")));
			
			timeStart = Backend.currentTime;
			timeEnd = time.AddDays(3);
            progress = DateTime.Compare(Backend.currentTime, timeEnd) < 0;
            return progress;
        }
		
		switch (Backend.currentTime.DayOfWeek) {
		case DayOfWeek.Monday:
			timeStart = Backend.currentTime.AddDays(3).AddHours(23 - Backend.currentTime.Hour).AddMinutes(60 - Backend.currentTime.Minute);
			break;
		case DayOfWeek.Tuesday:
			timeStart = Backend.currentTime.AddDays(2).AddHours(23 - Backend.currentTime.Hour).AddMinutes(60 - Backend.currentTime.Minute);
			break;
		case DayOfWeek.Wednesday:
			timeStart = Backend.currentTime.AddDays(1).AddHours(23 - Backend.currentTime.Hour).AddMinutes(60 - Backend.currentTime.Minute);
			break;
		case DayOfWeek.Thursday:
			timeStart = Backend.currentTime.AddDays(0).AddHours(23 - Backend.currentTime.Hour).AddMinutes(60 - Backend.currentTime.Minute);
			break;
		case DayOfWeek.Friday:
            progress = true;
            timeEnd = Backend.currentTime.AddDays(2).AddHours(23 - Backend.currentTime.Hour).AddMinutes(60 - Backend.currentTime.Minute);
			break;
		case DayOfWeek.Saturday:
			progress = true;
			timeEnd = Backend.currentTime.AddDays(1).AddHours(23 - Backend.currentTime.Hour).AddMinutes(60 - Backend.currentTime.Minute);
			break;
		case DayOfWeek.Sunday:
			progress = true;
			timeEnd = Backend.currentTime.AddDays(0).AddHours(23 - Backend.currentTime.Hour).AddMinutes(60 - Backend.currentTime.Minute);
			break;
		}
		return progress;
	}

	/// <summary>
	/// Shows the two largest units. For example, 45 s gives "45"+sshort, 2 h 5 min gives
	/// "2"+hshort+" 05"+mshort, and 3 days 4 h gives "3"+dshort+" 04"+hshort.
	/// </summary>
	public static string TimeSpanToString(TimeSpan ts)
	{
		string text = "";
		if(ts.TotalMinutes < 1)
		{
			text = ts.Seconds.ToString("D2") + LocalizedString.Localize("sshort");
		}
		else if(ts.TotalHours < 24)
		{
			text = ts.Hours.ToString() + LocalizedString.Localize("hshort") + " " + ts.Minutes.ToString("D2") + LocalizedString.Localize("mshort");
		}
		else
		{
			text = ts.Days.ToString() + LocalizedString.Localize("dshort") + " " + ts.Hours.ToString("D2") + LocalizedString.Localize("hshort");
		}
		return text;
	}
	
	/// <summary>
	/// Logs event_end with the event's Exp value and run count. It then deletes keysToClear, the
	/// eventName flag and the boardPrefix board keys, and hides the button.
	/// </summary>
	public void DeactiveButton()
	{

		if(boardPrefix == "Fair")
		{
			int boards = Backend.GetInt("FairExp", 0);
			int attempts =  Backend.GetInt("event_1_num", 0);
			
			GameEvents.Event("event_end", "fair", boards.ToString(), attempts.ToString());
		}

		if(boardPrefix == "Christmas")
		{
			int boards = Backend.GetInt("ChristmasExp", 0);
			int attempts =  Backend.GetInt("event_2_num", 0);
			
			GameEvents.Event("event_end", "christmas", boards.ToString(), attempts.ToString());
		}

		foreach(string t in keysToClear)
			Backend.DeleteKey(t);

		Backend.DeleteKey(eventName);
		GameField.DeleteBoardKeys(boardPrefix);
		button.gameObject.SetActive(false);
	}

	public int CurrentWeek()
	{
		DateTime time = Backend.currentTime;
		// Weeks start on Monday, in line with the weekend window in EventProgress.
		return calendar.GetWeekOfYear(time, CWR, DayOfWeek.Monday);
	}

	public bool ThisWeekEvent() {
		int weekOfYear = CurrentWeek();
		// weekNo is compared with the week number modulo maxWeeks; with the default maxWeeks of 1,
		// every week gives 0.
		int curWeek = weekOfYear % maxWeeks;
		
		// Week numbers are zero-padded to two digits and matched as substrings of excludeWeeks and
		// runOnWeeks, so week 7 matches "07" in "07,12".
		string curWeekS = weekOfYear < 10 ? ( "0" + weekOfYear) : weekOfYear.ToString();

		// A non-empty runOnWeeks replaces the weekNo rule completely.
		if(string.IsNullOrEmpty(runOnWeeks) && curWeek == weekNo && !excludeWeeks.Contains(curWeekS))
		    return true;
		
		return runOnWeeks.Contains(curWeekS);
	}
	
	public bool LvlReached() {
		// With the default MinLvlForEvent of 5, this holds from Lvl 4 upward.
		return Backend.GetInt("Lvl", 0) >= Backend.RemoteGetInt("MinLvlForEvent", 5) - 1;
	}

	public void OnApplicationPause(bool pause)
	{
        // Notifications are scheduled only after they are initialised and server time is known,
        // and only for buttons that are not shown during play.
        if(Backend.GetInt("NotificationsInit", 0) == 0 || !Backend.timeRecieved)
			return;

		if(!showWhenPlaying && pause && ThisWeekEvent())
		{
			DateTime start, end;
			bool active = EventProgress (out start, out end);
			
			// Test switch: the start moves to 10 seconds from now and the event counts as not
			// running, so the start notification fires almost at once.
			if(sendNotificationASAP)
			{
				start = DateTime.Now.AddSeconds (10);
				end = DateTime.Now.AddSeconds (20);
				active = false;
			}
			
			// Before the event, one notification goes NotificationBeforeStart hours before the
			// start. A second goes NotificationBeforeEnd hours (default 3) before start plus 72
			// hours, the three-day window. While the event runs, only the end notice is sent,
			// timed from the real end.
			if(!active) {
				Backend.SendNotification (start.AddHours (-Backend.RemoteGetInt (eventScene + "NotificationBeforeStart", 0)), 
				                          LocalizedString.Localize ("notification_" + eventScene + "_header"), 
				                          LocalizedString.Localize ("notification_" + eventScene + "_start"), "", "");
				Backend.SendNotification (start.AddHours (72 - Backend.RemoteGetInt (eventScene + "NotificationBeforeEnd", 3)), 
				                          LocalizedString.Localize ("notification_" + eventScene + "_header"), 
				                          LocalizedString.Localize ("notification_" + eventScene + "_end"), "", "");
			}
			else {
				Backend.SendNotification (end.AddHours (-Backend.RemoteGetInt (eventScene + "NotificationBeforeEnd", 3)), 
				                          LocalizedString.Localize ("notification_" + eventScene + "_header"), 
				                          LocalizedString.Localize ("notification_" + eventScene + "_end"), "", "");
			}
		}
	}

    void Update()
    {
		if(!Backend.timeRecieved)
			return;

		timerUpdate -= Time.deltaTime;

		if(timerUpdate <= 0)
		{
			timerUpdate = 0.2f;
        
	        // Normally the button shows only outside play and renovation; showWhenPlaying reverses
	        // this so it shows only during play.
	        bool onField = !GameField.instance.IsPlaying() && !GameField.instance.IsRenovating();

			if(showWhenPlaying)
				onField = GameField.instance.IsPlaying();
	        
	        button.gameObject.SetActive(onField && ThisWeekEvent() && LootBox.instance == null);
	        
			bool thisWeekEvent = ThisWeekEvent();
			DateTime start, end;
			bool inProgress = EventProgress (out start, out end) && thisWeekEvent;
			
			// showWhenActiveOnly hides the button between events unless the
			// ShowInactiveEventButton remote flag is on.
			if(thisWeekEvent && showWhenActiveOnly && !inProgress && !Backend.RemoteGetBool("ShowInactiveEventButton", false))
				button.gameObject.SetActive(false);
			
			active.SetActive(inProgress && thisWeekEvent);
			inactive.SetActive(!inProgress && thisWeekEvent);

			if(!disablePopup)
			{
				// First popup: after 3 seconds, outside the window, with the eventName flag left
				// by a running window and the level reached, theFair opens. This path is guarded
				// by theFair being hidden, not by theFairEventShown.
				if(Time.time > 3 && theFair != null && 
					!inProgress && 
					!theFair.gameObject.activeSelf && 
					Backend.HasKey(eventName) && 
					LvlReached())
				{
					if(inEventButton)
						theFair.onlyClose = true;

					theFairEventShown = true;

					ShowFair();
				}
				else if(Time.time > 3 && GameField.instance.CanShowExtraOffers() && !GameField.instance.IsPaused())
				{
					// Second popup: when extra offers are allowed and the game is not paused, it
					// opens theFair during the event or after it while the eventName flag remains.
					if(inProgress || (!inProgress && Backend.HasKey(eventName)))
					{
						if(LvlReached() && theFair != null && !theFair.onlyClose && !theFairEventShown)
						{
							theFairEventShown = true;
							ShowFair();
						}
					}
				}
			}
			
			TimeSpan ts = TimeSpan.Zero;
			Color c = Color.black;
			
			if(inProgress)
			{
				// Sets the flag that the popup branches check and DeactiveButton deletes.
				Backend.SetInt(eventName, 1);
				ts = end - Backend.currentTime;
				
				// Under ten minutes left, the countdown turns red.
				if(ts.TotalMinutes < 10)
					c = Color.red;
			}
			else
			{
				// Outside the window, the countdown runs to the next start and goes to timerto.
				ts = start - Backend.currentTime;
			}
			
			string text = TimeSpanToString(ts);
			
			if(inProgress)
			{
				timer.text = text;
				timer.color = c;
			}
			else
			{
				timerto.text = text;
			}
		}
    }
}
