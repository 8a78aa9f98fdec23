using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("game")]
public class StoryTests
{
	// Chapter 1's opening after its title: the video plays to its end, the chapter text and the location caption are tapped
	// away, the dialog is read, and Sherlock walks to the window.
	const string Opening = "tap ChapterTitle/back\nwait 7\ntap ChapterBegin/back\nwait 1\ntap LocationCaption/back\nwait 3"
		+ "\ntap Talk/frame/next\nwait 1\ntap Talk/frame/next\nwait 7";

	// A player part way through the story (saved keys as the game keeps them), on the board in the chapter's location.
	static Session At(TestGame game, string location, params (string key, int value)[] keys)
	{
		var s = game.Start("Ann");
		foreach (var (key, value) in keys.Append(("Tutorial", -1)))
			Backend.SetInt(key, value);
		if (location != null)
			Backend.SetString("OverrideLocation", location);
		s.RunScript("tap Menu/play\nwait 3");
		return s;
	}

	// A star, as a served customer pays it, spent in the mission window.
	static void Star(Session s)
	{
		Backend.SetInt("Coins", Backend.GetInt("Coins") + 1);
		s.RunScript("tap GameField/bottomUI/cafes\ntap Tasks/frame/ok");
	}

	// The board played until the collectable's order (these tiles) can be served, then served: equal tiles that are not
	// ordered and not at the top of their chain are merged, else a generator with charges is tapped twice (select, use),
	// else the bag's recharge is skipped for gems.
	static void Serve(Session s, params string[] order)
	{
		const string Slot = "customersArea/customerSlot(Clone)/slotContainer";
		Assert.Equal(order, Commands.Find(Slot).GetComponentInParent<CustomerSlot>().orders.Select(t => t.name));
		for (int step = 0; step < 300 && Commands.Find(Slot + "/completeOrder") == null; step++)
		{
			var tiles = GameField.instance.field.Select(c => c.GetComponentInChildren<Tile>()).Where(t => t != null && !t.locked).ToList();
			var pair = tiles.Where(t => !t.energy && !order.Contains(t.name) && GameField.instance.sequence.Any(q => q.tiles.SkipLast(1).Any(x => x.name == t.name)))
				.GroupBy(t => t.name).FirstOrDefault(g => g.Count() > 1);
			var generator = tiles.FirstOrDefault(t => t.energy && t.currentEnergy > 0);
			if (pair != null)
				s.RunScript("drag GameField/field/" + pair.First().transform.parent.name + " GameField/field/" + pair.Last().transform.parent.name + "\nwait 1");
			else if (generator != null)
				s.RunScript("tap GameField/field/" + generator.transform.parent.name + "\ntap GameField/field/" + generator.transform.parent.name);
			else
				s.RunScript("tap GameField/field/31\ntap GameField/infoWindow/skip");
		}
		s.RunScript("tap " + Slot + "/completeOrder\nwait 5\ntap Tasks/frame/ok\nwait 3");
	}

	static Vector3 Iso(string uid) => ScriptParser.instance.Find(uid).isoObject.position;

	static (int x, int y) Cell(string uid) => (Mathf.RoundToInt(Iso(uid).x), Mathf.RoundToInt(Iso(uid).y));

	static Vector2 Cam() => Camera.main.transform.position;

	static void Near(Vector2 expected, Vector2 actual) => Assert.True((expected - actual).magnitude < 0.01f, "camera at " + actual);

	[Fact]
	public void L1_TheChapterStartsWithItsTitle_TheNoticeNamesTheTask_TheMissionWindowSpendsAStarOnTheMissionsAction()
	{
		using (var game = new TestGame())
		{
			var s = game.Start("Ann");
			s.RunScript("tap Menu/play\nwait 4");
			Assert.Equal("office", SceneManager.GetActiveScene().name);
			Assert.Contains("chapterNumber \"Chapter 1\"\n    chapterTitle \"The Royal Letter\"", s.Run("show ChapterTitle"));
			s.RunScript(Opening);
			Assert.Equal("Read the royal letter", NewTask.instance.missionTask.text);
			Assert.Equal(1, Backend.GetInt("chapter10_start"));

			s.RunScript("tap GameField/bottomUI/cafes\ntap Tasks/frame/ok");
			Assert.Contains("Serve customers to earn stars", s.Run("show messageBox"));
			Assert.Equal(0, ScriptParser.instance.GetCurrentMission());
			s.Run("tap messageBox/frame/okCenter");

			Star(s);
			var tasks = Tasks.instance;
			Assert.Equal(new[] { "Chapter 1", "The Royal Letter", "0%", "Read the royal letter" },
				new[] { tasks.chapterNumber.text, tasks.chapterTitle.text, tasks.chapterProgress.text, tasks.missionTask.text });
			Assert.Equal(0, Backend.GetInt("Coins"));
			Assert.Equal(1, ScriptParser.instance.GetCurrentMission());
			Assert.Contains("The princess's brooch is gone.", s.Run("show Talk/frame/text"));
		}
	}

	// A new player with no star: the collectable that comes orders the mission's tiles, which the board makes; serving the
	// order pays the star, which the player spends in the mission window. Mission 1's order, the hidden-object game, mission
	// 3's order.
	[Fact]
	public void L1_ANewPlayerAdvancesTheMissionsByServingTheCollectablesOrders()
	{
		using (var game = new TestGame())
		{
			var s = game.Start("Ann");
			s.RunScript("tap Menu/play\nwait 4\n" + Opening);
			Serve(s, "shelf_2");
			Assert.Equal(1, ScriptParser.instance.GetCurrentMission());
			Assert.Equal(0, Backend.GetInt("Coins"));
			Assert.Contains("The princess's brooch is gone.", s.Run("show Talk"));
			s.RunScript("tap Talk/frame/next\nwait 1\ntap Talk/frame/next\nwait 6");
			MiniGameTests.FindAll(s);
			s.RunScript("tap winWindow/continue\nwait 6\ntap Tasks/frame/ok\nwait 3\ntap Talk/frame/next\nwait 1\ntap Talk/frame/next\nwait 3");
			Serve(s, "shelf_3", "basket_3");
			Assert.Equal(3, ScriptParser.instance.GetCurrentMission());
			Assert.Equal(0, Backend.GetInt("Coins"));
		}
	}

	// Dr. Watson speaks (name on the right, happy), Sherlock beside him shows the speaker's emotion when the script gives
	// none for him; next shows Sherlock's line; the last next ends the dialog and the script goes on (Sherlock walks).
	[Fact]
	public void L2_SayShowsTheSpeakersNameEmotionAndLine_NextAdvances_EndDialogCloses()
	{
		using (var game = new TestGame())
		{
			var s = game.Start("Ann");
			s.RunScript("tap Menu/play\nwait 4\ntap ChapterTitle/back\nwait 7\ntap ChapterBegin/back\nwait 1\ntap LocationCaption/back\nwait 3");
			Assert.Contains("sherlock\n      happy <happy>\n    drwatson\n      happy <happy>\n    nameRightObject <nameRightObject>\n"
				+ "      nameRight \"Dr. Watson\"\n    text \"A letter for you. It has a royal seal!\"", s.Run("show Talk"));
			s.Run("tap Talk/frame/next");
			Assert.Contains("nameRight \"Sherlock\"\n    text \"Let me read it by the window.\"", s.Run("show Talk"));
			Assert.Equal(new Vector3(2, 3, 0), Iso("sherlock"));
			s.RunScript("tap Talk/frame/next\nwait 1");
			Assert.Contains("not found", s.Run("show Talk"));
			Assert.True(ScriptParser.instance.Find("sherlock").animator.GetBool("Walk"));
		}
	}

	// Escape on the title runs the script on as its backdrop does; the video shows its subtitles and skip; the chapter text
	// goes by itself after three seconds; Escape on the location caption goes on to the camera move and the dialog.
	[Fact]
	public void L3_TitleVideoChapterTextAndCaptionEachGoOnWhenClosed_AlsoByEscape()
	{
		using (var game = new TestGame())
		{
			var s = game.Start("Ann");
			s.RunScript("tap Menu/play\nwait 4\nkey Escape\nwait 1.5");
			Assert.Contains("subtitle \"London, long ago.\"", s.Run("show GameVideoPlayer"));
			s.Run("wait 2");
			Assert.Contains("subtitle \"A city full of secrets.\"\n  skip <skip> [button]", s.Run("show GameVideoPlayer"));
			s.RunScript("tap GameVideoPlayer/skip\nwait 1");
			Assert.Contains("\"A foggy morning. A letter with a royal seal arrives.\"", s.Run("show ChapterBegin"));
			s.Run("wait 3");
			Assert.Contains("chapterNumber \"The office\"\n    chapterTitle \"Morning\"", s.Run("show LocationCaption"));
			s.RunScript("key Escape\nwait 3");
			Assert.Contains("not found", s.Run("show LocationCaption"));
			Assert.Contains("A letter for you.", s.Run("show Talk"));
		}
	}

	// The office's walkable grid has the desk in the way: Sherlock walks round it, each step on a walkable cell, and the
	// camera follows him; the letter is shown. The camera pans by dragging and zooms by the wheel within its limits.
	// Started again, the chapter does not begin anew and the journal puts Sherlock by the window and shows the letter.
	[Fact]
	public void L4_WalkFollowsTheGrid_CameraMovesPansAndZooms_SetActiveShows_StatesComeBackAfterARestart()
	{
		using (var game = new TestGame())
		{
			var s = game.Start("Ann");
			s.RunScript("tap Menu/play\nwait 4");
			Assert.Equal(new[] { new Vector3(2, 3, 0), new Vector3(4, 7, 0) }, new[] { Iso("sherlock"), Iso("drwatson") });
			s.RunScript("tap ChapterTitle/back\nwait 7\ntap ChapterBegin/back\nwait 1\ntap LocationCaption/back\nwait 3");
			Near(new Vector2(1, 2.5f), Cam());
			s.RunScript("tap Talk/frame/next\nwait 1\ntap Talk/frame/next");
			var grid = Object.FindObjectOfType<NavigationComponent>();
			var cells = new List<(int x, int y)>();
			for (int i = 0; i < 100 && Iso("sherlock") != new Vector3(8, 2, 0); i++)
			{
				s.Run("wait 0.1");
				cells.Add(Cell("sherlock"));
			}
			Assert.All(cells, c => Assert.True(grid.walkable[c.y * grid.width + c.x], c + " is not walkable"));
			Assert.Contains((3, 4), cells);
			s.Run("wait 2");
			Assert.Equal(new Vector3(6, 5, 0), ScriptParser.instance.Find("sherlock").transform.position);
			Near(new Vector2(6, 5), Cam());
			Assert.Contains("letter <letter>", s.Run("show office"));

			s.RunScript("drag office/background office/desk\nwait 1");
			Assert.True(Cam().y > 5.5f, "camera at " + Cam());
			Input.Scroll(0.5f);
			s.Run("wait 0.1");
			Assert.Equal(4f, Camera.main.orthographicSize);
			Input.Scroll(-5f);
			s.Run("wait 0.1");
			Assert.Equal(8f, Camera.main.orthographicSize);

			s = game.Restart();
			s.RunScript("tap Menu/play\nwait 4");
			Assert.Contains("not found", s.Run("show ChapterTitle"));
			Assert.Equal(new Vector3(8, 2, 0), Iso("sherlock"));
			Assert.Contains("letter <letter>", s.Run("show office"));
		}
	}

	// Chapter 1's last mission: the palace (set up as the script says), the brooch hidden until the flash, the princess
	// beside Sherlock with the emotion the script gives her, the case's gems, then chapter 2 starts in the garden with its title.
	[Fact]
	public void L5_TheLastMissionCompletesTheChapter_TheFlashAndCaseRewardShow_TheNextChapterLoads()
	{
		using (var game = new TestGame())
		{
			var s = At(game, null, ("chapter10", 3), ("chapter10_start", 1));
			int gems = Backend.GetInt("Gems");
			Star(s);
			s.Run("wait 1");
			Assert.Equal("palace", SceneManager.GetActiveScene().name);
			Assert.Equal(new[] { new Vector3(4, 7, 0), new Vector3(4, 2, 0) }, new[] { Iso("sherlock"), Iso("princess") });
			Assert.Contains("chapterNumber \"The palace\"\n    chapterTitle \"Noon\"", s.Run("show LocationCaption"));
			Assert.DoesNotContain("brooch", s.Run("show palace"));
			s.RunScript("key Escape\nwait 4");
			Assert.Equal(new[] { new Vector3(4, 3, 0), new Vector3(4, 3, 0) }, new[] { Iso("sherlock"), Iso("drwatson") });
			Assert.Contains("nameLeft \"The Princess\"\n    text \"Thank you for coming.", s.Run("show Talk"));
			s.RunScript("tap Talk/frame/next\nwait 1\ntap Talk/frame/next\nwait 1.3");
			Assert.NotEqual(Color.white, Commands.Find("overlay/flash").GetComponent<Image>().color);
			Assert.Contains("brooch <brooch>", s.Run("show palace"));
			s.RunScript("tap Talk/frame/next\nwait 1");
			Assert.Contains("sherlock\n      default <default>\n    princess\n      happy <happy>", s.Run("show Talk"));
			s.RunScript("tap Talk/frame/next\nwait 1");
			Assert.Contains("reward \"+200\"", s.Run("show InvestigationComplete"));
			Assert.Equal(gems + 200, Backend.GetInt("Gems"));
			s.RunScript("tap InvestigationComplete/frame/play\nwait 3");
			Assert.Equal("garden", SceneManager.GetActiveScene().name);
			Assert.Equal(1, Backend.GetInt("CurrentChapter"));
			Assert.Contains("chapterNumber \"Chapter 2\"\n    chapterTitle \"The Queen of Hearts\"", s.Run("show ChapterTitle"));
		}
	}

	// Chapter 2's third mission has two actions (the princess's order twice; serving it calls her CompleteOrder): the mission
	// window shows two boxes, the first star runs ApplyMission3Action0 and the mission stays; the second star's window has the
	// first box ticked and runs ApplyMission3Action1, which changes to the office.
	[Fact]
	public void L1_AMissionWithTwoActionsStaysAfterTheFirst_TheSecondAdvancesIt()
	{
		using (var game = new TestGame())
		{
			var s = At(game, null, ("CurrentChapter", 1), ("chapter11", 2), ("chapter11_start", 1), ("princess_unlock", 1));
			var princess = GameField.instance.characters.First(c => c.name == "princess");
			princess.CompleteOrder();
			Star(s);
			Assert.Equal(new[] { true, true, false }, Tasks.instance.checkboxBg.Take(3).Select(b => b.activeSelf));
			Assert.False(Tasks.instance.checkbox[0].activeSelf);
			Assert.Contains("Here is the first booklet. We need one more.", s.Run("show Talk"));
			s.RunScript("tap Talk/frame/next\nwait 1");
			Assert.Equal((2, 1), (ScriptParser.instance.GetCurrentMission(), ScriptParser.instance.GetCurrentMissionStatus()));

			princess.CompleteOrder();
			Star(s);
			Assert.True(Tasks.instance.checkbox[0].activeSelf);
			s.Run("wait 1");
			Assert.Equal("office", SceneManager.GetActiveScene().name);
			Assert.Equal(3, ScriptParser.instance.GetCurrentMission());
			Assert.Contains("chapterNumber \"Back at the office\"", s.Run("show LocationCaption"));
		}
	}

	// A script (the assets' chapter 1 changed) walking to a waypoint the scene does not have: nothing moves, nothing is
	// journalled, the script goes on; the camera goes to Dr. Watson and zooms. With the window's cell walled off there is no
	// path: Sherlock goes straight there, across the desk.
	[Fact]
	public void L4_AWalkToAnUnknownWaypointIsSkipped_WithNoPathOnTheGridTheWalkGoesStraight()
	{
		var assets = Path.Combine(Path.GetTempPath(), "game-assets-" + System.Guid.NewGuid().ToString("N"));
		foreach (var dir in Directory.GetDirectories(TestGame.RepoAssets, "*", SearchOption.AllDirectories).Prepend(TestGame.RepoAssets))
			Directory.CreateDirectory(dir.Replace(TestGame.RepoAssets, assets));
		foreach (var file in Directory.GetFiles(TestGame.RepoAssets, "*", SearchOption.AllDirectories))
			File.Copy(file, file.Replace(TestGame.RepoAssets, assets));
		var chapter = Path.Combine(assets, "Resources", "Lua", "chapter1.lua");
		var lua = File.ReadAllText(chapter);
		File.WriteAllText(chapter, lua.Substring(0, lua.IndexOf("function StartInvestigation()"))
			+ "function StartInvestigation()\n\tWalk(\"sherlock\", \"wp_nowhere\")\n\tWalk(\"drwatson\", \"wp_bookcase\")\n\tCameraTo(\"drwatson\", 2.0, 4.0)\nend\n"
			+ "function ApplyMission1Action0()\n\tWalk(\"sherlock\", \"wp_window\")\nend\n");
		using (var game = new TestGame(assets))
		{
			var s = game.Start("Ann");
			s.RunScript("tap Menu/play\nwait 8");
			Assert.Equal(new[] { new Vector3(2, 3, 0), new Vector3(1, 5, 0) }, new[] { Iso("sherlock"), Iso("drwatson") });
			Assert.Equal("drwatson=move=10,50", Backend.GetString("chapter10_state_0"));
			Assert.Equal(1, Backend.GetInt("chapter10_state_count"));
			Near(new Vector2(-4, 3), Cam());
			Assert.Equal(4f, Camera.main.orthographicSize);
			Assert.False(ScriptParser.instance.IsBusy());

			var grid = Object.FindObjectOfType<NavigationComponent>();
			grid.walkable[2 * grid.width + 8] = false;
			Star(s);
			var cells = new List<(int x, int y)>();
			for (int i = 0; i < 60 && Iso("sherlock") != new Vector3(8, 2, 0); i++)
			{
				s.Run("wait 0.1");
				cells.Add(Cell("sherlock"));
			}
			Assert.Equal(new Vector3(8, 2, 0), Iso("sherlock"));
			Assert.Contains(cells, c => !grid.walkable[c.y * grid.width + c.x]);
		}
		Directory.Delete(assets, true);
	}

	// After the last chapter's last mission (Dr. Watson beside Sherlock with the emotion the script gives him) the game is
	// complete: the message says so, the mission button says it again, and so does the next start.
	[Fact]
	public void L5_AfterTheLastChapterTheGameCompleteMessageShows_AlsoOnTheMissionButtonAndAfterARestart()
	{
		using (var game = new TestGame())
		{
			var s = At(game, "office", ("CurrentChapter", 1), ("chapter11", 3), ("chapter11_start", 1));
			Assert.Equal("office", SceneManager.GetActiveScene().name);
			Star(s);
			s.Run("wait 8");
			Assert.Contains("sherlock\n      happy <happy>\n    drwatson\n      surprised <surprised>", s.Run("show Talk"));
			s.RunScript("tap Talk/frame/next\nwait 1\ntap Talk/frame/next\nwait 1\ntap InvestigationComplete/frame/play\nwait 2");
			Assert.Contains("title \"Well done!\"\n    text \"You have solved every case.", s.Run("show messageBox"));
			Assert.Equal((1, 2), (Backend.GetInt("GameComplete"), Backend.GetInt("CurrentChapter")));
			s.RunScript("tap messageBox/frame/okCenter\ntap GameField/bottomUI/cafes");
			Assert.Contains("Well done!", s.Run("show messageBox"));

			s = game.Restart();
			s.RunScript("tap Menu/play\nwait 3");
			Assert.Contains("Well done!", s.Run("show messageBox"));
		}
	}

	// Mission 2 (the hidden-object game) done by a star; mission 3's order comes with the collectable at once, with no restart.
	[Fact]
	public void L5_WhenTheMissionAdvancesToAnOrderTheCollectableComesWithItsTiles()
	{
		using (var game = new TestGame())
		{
			var s = At(game, null, ("chapter10", 1), ("chapter10_start", 1));
			Assert.DoesNotContain("shelf_3", s.Run("show customersArea"));
			Star(s);
			s.RunScript("wait 3\ntap Talk/frame/next\nwait 1\ntap Talk/frame/next\nwait 3");
			Assert.Equal(2, ScriptParser.instance.GetCurrentMission());
			Assert.Contains("order1 <order1> [button]\n    icon <shelf_3>\n  order2 <order2> [button]\n    icon <basket_3>",
				s.Run("show customersArea/customerSlot(Clone)/slotContainer/ordersFrame"));
		}
	}

	// A player in chapter 2 (garden) whose last mini-game, chapter 1's hidden-object game, started from the office: play loads
	// both, and every start, the next one too, comes back to the garden.
	[Fact]
	public void L5_ARestartComesBackToTheChaptersLocation_NotToTheSceneTheLastMiniGameStartedFrom()
	{
		using (var game = new TestGame())
		{
			var s = game.Start("Ann");
			Backend.SetInt("CurrentChapter", 1);
			Backend.SetInt("chapter11_start", 1);
			Backend.SetString("ActiveScene", "office");
			Backend.SetString("OverrideLocation", "garden");
			for (int i = 0; i < 2; i++, s = game.Restart())
			{
				s.RunScript("tap Menu/play\nwait 3");
				Assert.Equal(("garden", "garden"), (SceneManager.GetActiveScene().name, Backend.GetString("OverrideLocation")));
			}
		}
	}
}
