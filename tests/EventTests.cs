using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("game")]
public class EventTests
{
	// A player at the level the event needs (MinLvlForEvent 5, less one) with the event's experience (earned on the event's
	// own board, which this build does not have), on the board with the story already begun; the invitation that opens by
	// itself during the event's days is closed. A new program run starts with the event's invitation not yet shown. With a
	// saved start (what the developer panel's "activate events" saves) the player has not yet been in the event.
	static Session Board(TestGame game, int fairExp, string eventStart = null)
	{
		Session s = game.Start("Ann");
		EventButton.theFairEventShown = false;
		Backend.SetInt("Lvl", 4);
		Backend.SetInt("FairExp", fairExp);
		Backend.SetInt("chapter10_start", 1);
		if (eventStart != null)
		{
			Backend.SetString("EventActiveStart", eventStart);
			Backend.DeleteKey("FairEvent");
		}
		s.RunScript("tap Menu/play\nwait 5");
		if (Commands.Find("theFair/frame/close") != null)
			s.Run("tap theFair/frame/close");
		return s;
	}

	// The start "activate events" saves: now, or three days ago (the event is over).
	static string Started(int daysAgo)
	{
		return Backend.currentTime.AddDays(-daysAgo).ToBinary().ToString();
	}

	[Fact]
	public void E1_EventWindowLetsGoLoadsTheFair_AfterwardsClaimGivesTheRewards()
	{
		using (var game = new TestGame())
		{
			var s = Board(game, 600);
			string all = s.RunScript(ShopTests.DeveloperPanel + "\n" +
				"tap debugWindow/activateEvents\ntap levelWindow/frame/close");
			Assert.Contains("timer \"2d 23h\"", s.Run("show GameField/eventButton"));

			string window = s.RunScript("tap GameField/eventButton/button\nshow theFair");
			Assert.Contains("currency \"600\"", window);
			Assert.Equal(3, window.Split("check <check>").Length);
			Assert.Contains("endin \"2d 23h\"", window);
			all += s.RunScript("tap theFair/frame/letsgo\nwait 2");
			Assert.Equal("fair", SceneManager.GetActiveScene().name);
			Assert.Equal(1, Backend.GetInt("event_1_num", 0));

			all += s.RunScript("tap GameField/topUI/addLvl\ntap debugWindow/activateEvents\nwait 1");
			Assert.Contains("The fair is over. Claim your rewards!", s.Run("show messageBox"));
			all += s.RunScript("tap messageBox/frame/okCenter\ntap theFair/frame/claim\ntap levelWindow/frame/close");
			Assert.Equal(",shelf_3,fridge_3", Backend.GetString("Inventory", ""));
			Assert.DoesNotContain("[button]", s.Run("show GameField/eventButton"));
			Assert.False(Backend.HasKey("FairEvent"));
			Assert.DoesNotContain("error", all);
			Assert.DoesNotContain("note", all);
		}
	}

	// Without a saved start the days decide: Monday to Thursday the event has not begun (no button, nothing recorded);
	// Friday to Sunday it runs until Monday 00:00. Ten minutes before its end the timer turns red.
	[Fact]
	public void E1_BeforeNoButton_DuringTimerToMondayMidnight_RedInTheLastTenMinutes()
	{
		using (var game = new TestGame())
		{
			var s = Board(game, 0);
			DateTime before = Backend.currentTime;
			string button = s.Run("show GameField/eventButton");
			DateTime after = Backend.currentTime;
			if (before.DayOfWeek >= DayOfWeek.Monday && before.DayOfWeek <= DayOfWeek.Thursday)
			{
				Assert.DoesNotContain("[button]", button);
				Assert.False(Backend.HasKey("FairEvent"));
			}
			else
			{
				Assert.True(button.Contains("timer \"" + ToMonday(before) + "\"") || button.Contains("timer \"" + ToMonday(after) + "\""), button);
			}

			Backend.SetString("EventActiveStart", Backend.currentTime.AddDays(-3).AddMinutes(5).ToBinary().ToString());
			Assert.Contains("timer \"0h 04m\"", s.RunScript("wait 1\nshow GameField/eventButton"));
			Assert.Equal(Color.red, Commands.Find("GameField/eventButton/button/active/timer").GetComponent<Text>().color);
		}
	}

	static string ToMonday(DateTime now)
	{
		DateTime minute = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
		return EventButton.TimeSpanToString(now.Date.AddDays((8 - (int)now.DayOfWeek) % 7) - minute);
	}

	// An event that ended before the player ever saw it running leaves nothing; one the player joined without earning a
	// reward ends with the no-reward message, no claim, and the button gone.
	[Fact]
	public void E1_AfterTheEvent_NotJoinedNothing_JoinedWithoutRewardsNoClaim()
	{
		using (var game = new TestGame())
		{
			var s = Board(game, 0, Started(3));
			Assert.DoesNotContain("[button]", s.Run("show GameField/eventButton"));
			Assert.Contains("not found", s.Run("show theFair"));
			Assert.False(Backend.HasKey("FairEvent"));

			Backend.SetString("EventActiveStart", Started(0));
			Assert.Contains("active", s.RunScript("wait 1\nshow GameField/eventButton"));
			Backend.SetString("EventActiveStart", Started(3));
			string window = s.RunScript("wait 1\nshow messageBox\nshow theFair");
			Assert.Contains("The fair is over. Try again next week!", window);
			Assert.DoesNotContain("claim", window);
			Assert.False(Backend.HasKey("FairEvent"));
			string all = s.RunScript("tap messageBox/frame/okCenter\ntap theFair/frame/closeButton\nwait 1\nshow theFair");
			Assert.Contains("not found", all);
			Assert.DoesNotContain("error", all);
			Assert.Equal("", Backend.GetString("Inventory", ""));
			Assert.DoesNotContain("[button]", s.Run("show GameField/eventButton"));
		}
	}
}
