using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("game")]
public class MiniGameTests
{
	static readonly string[] Targets = { "key", "pipe", "lens", "hat", "violin", "clock", "book", "candle" };

	// Level 1's way to win (see its XML): the hand's 8, then 9 (the padlock on the 6 opens), 10, hammer on the J, J, Q, the
	// chained K, sword on the ace, ace, the K itself, draw the 7, the 6.
	const string WinLevel1 = "tap b9(Clone)\nwait 0.5\ntap b10(Clone)\nwait 0.5\ndrag !sp3(Clone) bj(Clone)\nwait 2\ntap bj(Clone)\nwait 0.5"
		+ "\ntap bq(Clone)\nwait 0.5\ntap bk(Clone)\nwait 0.5\ndrag !sp8(Clone) ra(Clone)\nwait 2\ntap ra(Clone)\nwait 0.5";

	const string Draw = "tap Solitaire/ui/handContainer/nextcard\nwait 0.1";

	// A player at the first mission of a chapter (index 0 or 1), through the chapter's opening, who has a star: the mission
	// window applies it and the next mission's PlayLevel starts its game. In chapter 2 the solitaire's "level" is 1: the
	// win window of chapter 1's hidden-object game counted it up.
	static Session PlayMission(TestGame game, int chapter)
	{
		var s = game.Start("Ann");
		Backend.SetInt("CurrentChapter", chapter);
		Backend.SetInt("level", chapter);
		s.RunScript("tap Menu/play\nwait 4\ntap ChapterTitle/back\nwait " + (chapter == 0 ? 7 : 2) + "\ntap ChapterBegin/back\nwait 2\ntap LocationCaption/back\nwait 3"
			+ (chapter == 0 ? "\ntap Talk/frame/next\nwait 1\ntap Talk/frame/next\nwait 6" : ""));
		Backend.SetInt("Coins", 1);
		s.RunScript("tap GameField/bottomUI/cafes\ntap Tasks/frame/ok\nwait 6\ntap Talk/frame/next\nwait 1\ntap Talk/frame/next\nwait 6");
		return s;
	}

	// Saved data of a player in a chapter's mini-game mission (the chapter started, its first mission done) who taps the
	// board's play button.
	static Session PlayButton(TestGame game, int chapter, int gems = 50)
	{
		var s = game.Start("Ann");
		foreach (var (key, value) in new[] { ("CurrentChapter", chapter), ("chapter1" + chapter + "_start", 1), ("chapter1" + chapter, 1), ("Tutorial", -1), ("Gems", gems) })
			Backend.SetInt(key, value);
		s.RunScript("tap Menu/play\nwait 3");
		s.RunScript("tap GameField/bottomUI/play\nwait 5");
		return s;
	}

	// Every listed target of the hidden-object scene tapped, round after round as the list refills, up to the win window.
	internal static void FindAll(Session s)
	{
		s.Run("tap HiddenObject/interface/panel/tooltip");
		for (int round = 0; round < 3 && Commands.Find("winWindow/continue") == null; round++)
			foreach (var t in Targets.Where(t => Commands.Find("interface/panel/" + t) != null).ToList())
				s.RunScript("tap HiddenObject/scene/" + t + "\nwait 0.5");
	}

	static int Hand() => Solitaire.instance.HandCard().cardId;

	static Card Field(int id) => Solitaire.instance.field.Find(c => c.cardId == id);

	[Fact]
	public void H1_TheMissionStartsTheHiddenObjectScene_FindingEveryTargetWins_ContinueAdvancesTheMission()
	{
		using (var game = new TestGame())
		{
			var s = PlayMission(game, 0);
			Assert.Equal("ho_study", SceneManager.GetActiveScene().name);
			FindAll(s);
			Assert.Contains("goldWin \"1\"", s.Run("show winWindow"));
			s.RunScript("tap winWindow/continue\nwait 6\ntap Tasks/frame/ok\nwait 3");
			Assert.Equal("office", SceneManager.GetActiveScene().name);
			Assert.Equal(2, ScriptParser.instance.GetCurrentMission());
			Assert.Equal(51, Backend.GetInt("Gems"));
			Assert.Contains("Footprints and a torn glove.", s.Run("show Talk"));
		}
	}

	// Labels are renamed after the targets they list; a second find within two seconds of the first counts double; the
	// pause's options (where the skip time is set) show over the scene.
	[Fact]
	public void H1_AWrongTapMarks_QuickFindsGiveABonus_TheHintMarksATargetAndRefillsOverTheSkipTime_TheLensZooms()
	{
		using (var game = new TestGame())
		{
			var s = PlayButton(game, 0);
			s.RunScript("tap HiddenObject/interface/panel/tooltip\ntap HiddenObject/scene/bg");
			Assert.Contains("wrong(Clone)", s.Run("show HiddenObject/interface"));
			var listed = Targets.Where(t => Commands.Find("interface/panel/" + t) != null).Take(2).ToList();
			s.RunScript("tap HiddenObject/scene/" + listed[0] + "\ntap HiddenObject/scene/" + listed[1]);
			var shown = s.Run("show HiddenObject");
			Assert.Contains("multiplier \"2 X 200\"", shown);
			Assert.Contains("Score: 300", shown);
			Assert.DoesNotContain("covered", s.RunScript("tap interface/pause\ntype options/frame/skipTime 0\ntap options/frame/close\ntap interface/hint"));
			shown = s.Run("show HiddenObject");
			Assert.Contains("hintimage(Clone)", shown);
			Assert.Contains("hint <hint> [button off]", shown);
			s.Run("wait 11");
			Assert.Contains("hint <hint> [button]", s.Run("show interface/hint"));
			s.Run("tap HiddenObject/interface/panel/zoombutton");
			Assert.Contains("scene(Clone)", s.Run("show HiddenObject/interface/zoom"));
		}
	}

	// The study played three times before: the fourth is spot the difference, whose mirrored copy sets up the targets of
	// the player's list (fewer than twenty) and lets the taps through the others.
	[Fact]
	public void H1_SpotTheDifferenceSetsUpTheMirroredCopy()
	{
		using (var game = new TestGame())
		{
			var s = game.Start("Ann");
			for (int i = 0; i < 3; i++)
				Player.player.LevelComplete("ho_study");
			foreach (var (key, value) in new[] { ("chapter10_start", 1), ("chapter10", 1), ("Tutorial", -1) })
				Backend.SetInt(key, value);
			Assert.DoesNotContain("exception", s.RunScript("tap Menu/play\nwait 3\ntap GameField/bottomUI/play\nwait 5"));
			var copy = HiddenObjectScene.differenceHO;
			Assert.All(Targets.Where(t => !copy.items.Any(o => o.name == t)), t => Assert.False(copy.transform.Find(t).GetComponent<CanvasGroup>().blocksRaycasts));
		}
	}

	[Fact]
	public void P1_TheMissionStartsTheSolitaire_ClearingTheFieldPaysTheDeckBonusAndAStar_ContinueAdvancesTheMission()
	{
		using (var game = new TestGame())
		{
			var s = PlayMission(game, 1);
			Assert.Equal("solitaire", SceneManager.GetActiveScene().name);
			s.RunScript(WinLevel1);
			Assert.Equal(0, Hand());
			s.RunScript("tap bk(Clone)\nwait 0.5\n" + Draw + "\ntap r6(Clone)\nwait 11");
			Assert.Contains("goldWin \"1035\"", s.Run("show winWindow"));
			s.RunScript("tap winWindow/continue\nwait 6\ntap Tasks/frame/ok\nwait 3");
			Assert.Equal("garden", SceneManager.GetActiveScene().name);
			Assert.Equal(2, ScriptParser.instance.GetCurrentMission());
			Assert.Equal(50 + 1035, Backend.GetInt("Gems"));
			Assert.Equal((2, 1), (Backend.GetInt("level"), Backend.GetInt("levelfinished1")));
			Assert.Contains("I won.", s.Run("show Talk"));
		}
	}

	// Level 0 deals the spades K (grass), Q (chained), J (stone), 10 (padlock 2), 9 under the 8, the hammer and the sword;
	// the hand is the 7 (id 45).
	[Fact]
	public void P1_ACardNotOneRankAwayOrCoveredStays_AToolOnAPlainCardComesBack_Undo_TwoInARowOpenThePadlock_TheWildCardTakesAny()
	{
		using (var game = new TestGame())
		{
			var s = PlayButton(game, 1);
			s.RunScript("tap bq(Clone)\nwait 0.5");
			Assert.Equal(45, Hand());
			Assert.Contains("not found", s.Run("tap b9(Clone)"));
			s.RunScript("drag !sp3(Clone) b8(Clone)\nwait 1");
			Assert.NotNull(Commands.Find("!sp3(Clone)"));
			Assert.True(Field(49).defaultStone);
			s.RunScript("tap b8(Clone)\nwait 0.5");
			Assert.Equal(46, Hand());
			s.RunScript("tap Solitaire/ui/undoMove\nwait 1");
			Assert.Equal(45, Hand());
			Assert.Contains("not found", s.Run("tap b9(Clone)"));
			s.RunScript("tap b8(Clone)\nwait 0.5\ntap b9(Clone)\nwait 1");
			Assert.False(Field(48).defaultPadlock);
			s.RunScript("tap Solitaire/ui/jokerContainer/joker\nwait 1\ntap bq(Clone)\nwait 0.5");
			Assert.Equal(50, Hand());
		}
	}

	// The give-up button asks to try again: retry deals the level again, end goes back to the board without advancing the
	// mission.
	[Fact]
	public void P1_GivingUpAsksToTryAgain_RetryDealsAgain_EndReturnsToTheBoard()
	{
		using (var game = new TestGame())
		{
			var s = PlayButton(game, 1);
			s.RunScript(Draw + "\ntap Solitaire/ui/giveUp\nwait 2");
			Assert.Contains("No moves left. Try again?", s.Run("show GameField/messageBox"));
			Assert.DoesNotContain("covered", s.RunScript("tap GameField/messageBox/frame/ok\nwait 6"));
			Assert.Contains("cardsLeft \"45\"", s.Run("show Solitaire/ui/handContainer"));
			s.RunScript("tap Solitaire/ui/giveUp\nwait 2\ntap GameField/messageBox/frame/cancel\nwait 4");
			Assert.Equal("garden", SceneManager.GetActiveScene().name);
			Assert.Equal(1, ScriptParser.instance.GetCurrentMission());
		}
	}

	// Few gems and an empty deck, but the K (its grass cut by the sword) can still go on the last card drawn, the ace: the
	// game goes on.
	[Fact]
	public void P1_AnEmptyDeckWithACardStillToPlayIsNotLost()
	{
		using (var game = new TestGame())
		{
			var s = PlayButton(game, 1, 5);
			s.RunScript("drag !sp8(Clone) bk(Clone)\nwait 2\n" + string.Join("\n", Enumerable.Repeat(Draw, 45)) + "\nwait 2");
			Assert.Equal(0, Solitaire.instance.GetDeckCount());
			Assert.DoesNotContain("No moves left", s.Run("show GameField/messageBox"));
			s.RunScript("tap bk(Clone)\nwait 0.5");
			Assert.Equal(51, Hand());
		}
	}

	[Fact]
	public void P1_UndoAfterADrawCountsTheCardBackIntoTheDeck()
	{
		using (var game = new TestGame())
		{
			var s = PlayButton(game, 1);
			s.RunScript(Draw + "\nwait 1");
			Assert.Contains("cardsLeft \"44\"", s.Run("show Solitaire/ui/handContainer"));
			s.RunScript("tap Solitaire/ui/undoMove\nwait 1");
			Assert.Equal(45, Hand());
			Assert.Contains("cardsLeft \"45\"", s.Run("show Solitaire/ui/handContainer"));
		}
	}
}
