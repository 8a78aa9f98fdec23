/*
 * Tests of the title menu, player profiles, the language file, the options window and the pause in
 * mini-games, all driven through Session scripts of tap, type, key, wait and show commands. Each
 * test opens a TestGame in a using block, starts a session with or without a profile, then checks
 * the printed object tree, the active scene, PlayerPrefs and Backend keys. The class sits in the
 * "game" collection, so these tests never overlap with the event and mini-game tests.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("game")]
public class FrontEndTests
{
	/// <summary>
	/// Script prefix that opens the profiles window, taps create and starts typing; the caller
	/// appends the name and a tap, so NewName + "Bob\ntap newProfile/frame/ok" enters "Bob".
	/// </summary>
	const string NewName = "tap Menu/showprofiles\ntap profiles/frame/create\ntype newProfile/frame/input ";

	static AudioSource Source(string path) => Commands.Find(path).GetComponent<AudioSource>();

	[Fact]
	public void F1_BootShowsTheLoadingOverlayUntilTimeIsKnown_ThenTheMenu_ThenFadesOnceTheChapterStarts()
	{
		// The session is built directly rather than through game.Start, so the test sees the boot
		// itself and must type the first profile name on its own.
		using (new TestGame())
		using (var s = new Session())
		{
			Assert.Contains("not found", s.Run("show Splash"));
			Assert.Contains("icon <icon>", s.Run("show Loading"));
			// Checked before the first wait: GameStart only appears once the loading overlay has
			// finished, three seconds later.
			Assert.False(Backend.HasKey("GameStart"));
			s.Run("wait 3");
			Assert.True(Backend.HasKey("GameStart"));
			Assert.Equal("menu", SceneManager.GetActiveScene().name);
			Assert.DoesNotContain("icon", s.Run("show Loading"));
			// The name window is forced here, so its only button is okCenter; after play and three
			// seconds the overlay object is gone entirely.
			s.RunScript("type newProfile/frame/input Ann\ntap newProfile/frame/okCenter\ntap Menu/play\nwait 3");
			Assert.Contains("not found", s.Run("show Loading"));
		}
	}

	[Fact]
	public void F2_WithNoProfileTheNameWindowIsForced_OkCreatesTheProfile_TheProfilesWindowListsSelectsAndRemoves()
	{
		using (var game = new TestGame())
		{
			// Start with no name leaves no profile, which is what forces the name window.
			var s = game.Start();
			var window = s.Run("show newProfile");
			Assert.Contains("okCenter", window);
			Assert.DoesNotContain("close", window);
			// Ann goes through the forced window's okCenter, Bob through the profiles window's ok;
			// the newest profile becomes active, so slot 1 holds Bob and Backend.Profile is his
			// hash followed by an underscore.
			s.RunScript("type newProfile/frame/input Ann\ntap newProfile/frame/okCenter\n" + NewName + "Bob\ntap newProfile/frame/ok");
			Assert.Equal(1, PlayerPrefs.GetInt("ActiveProfile"));
			Assert.Equal("Bob", PlayerPrefs.GetString("1_Name"));
			Assert.Equal(PlayerPrefs.GetInt("1_Hash") + "_", Backend.Profile);
			s.Run("tap Menu/showprofiles");
			var list = s.Run("show profiles");
			Assert.Contains("slot0 [button]\n      name \"Ann\"\n    slot1 <slot1> [button]\n      name \"Bob\"", list);
			s.Run("tap profiles/frame/slot0");
			Assert.Equal(PlayerPrefs.GetInt("0_Hash") + "_", Backend.Profile);
			Assert.Contains("Welcome, Ann", s.Run("show Menu/profileText"));
			// Remove acts on the slot just selected, slot 0, so after confirming its keys are
			// deleted and Bob is welcomed.
			s.Run("tap profiles/frame/remove");
			Assert.Contains("Remove this profile?", s.Run("show messageBox"));
			s.Run("tap messageBox/frame/ok");
			Assert.False(PlayerPrefs.HasKey("0_Name"));
			Assert.Contains("Welcome, Bob", s.Run("show Menu/profileText"));
		}
	}

	[Fact]
	public void F2_AnEmptyNameADuplicateAndASixthProfileAreRefused()
	{
		using (var game = new TestGame())
		{
			var s = game.Start();
			// The name typed here is only blank space; it is refused and the forced window stays
			// open.
			s.RunScript("type newProfile/frame/input  \ntap newProfile/frame/okCenter");
			Assert.False(PlayerPrefs.HasKey("0_Name"));
			Assert.Contains("okCenter", s.Run("show newProfile"));
			// "ANN" is refused against "Ann", so the duplicate check ignores case.
			s.RunScript("type newProfile/frame/input Ann\ntap newProfile/frame/okCenter\n" + NewName + "ANN\ntap newProfile/frame/ok");
			Assert.Contains("A profile with this name already exists.", s.Run("show messageBox"));
			s.Run("tap messageBox/frame/okCenter");
			// These four bring the count to five, so Flo is the sixth and is refused; the final
			// check reads slots 0 to 4 in order.
			foreach (var name in new[] { "Bob", "Cy", "Di", "Ed" })
				s.RunScript(NewName + name + "\ntap newProfile/frame/ok");
			s.RunScript(NewName + "Flo\ntap newProfile/frame/ok");
			Assert.Contains("You cannot have more than five profiles.", s.Run("show messageBox"));
			Assert.Equal(new[] { "Ann", "Bob", "Cy", "Di", "Ed" }, Enumerable.Range(0, 5).Select(i => PlayerPrefs.GetString(i + "_Name")));
		}
	}

	[Fact]
	public void F2_RemovingTheLastProfileForcesANewName()
	{
		using (var game = new TestGame())
		{
			var s = game.Start("Ann");
			s.RunScript("tap Menu/showprofiles\ntap profiles/frame/remove\ntap messageBox/frame/ok");
			Assert.False(PlayerPrefs.HasKey("ActiveProfile"));
			var window = s.Run("show newProfile");
			Assert.Contains("okCenter", window);
			Assert.DoesNotContain("close", window);
			s.RunScript("type newProfile/frame/input Bea\ntap newProfile/frame/okCenter");
			Assert.Equal("Bea", PlayerPrefs.GetString("0_Name"));
			Assert.Equal(PlayerPrefs.GetInt("0_Hash") + "_", Backend.Profile);
			Assert.Contains("Welcome, Bea", s.Run("show Menu/profileText"));
		}
	}

	[Fact]
	public void F3_TheMenuWelcomesTheProfile_PlayShowsTheBoard_QuitAsksThenEnds()
	{
		using (var game = new TestGame())
		{
			var s = game.Start("Ann");
			Assert.Contains("\"Welcome, Ann\"", s.Run("show Menu/profileText"));
			s.RunScript("tap Menu/play\nwait 3");
			Assert.Equal("office", SceneManager.GetActiveScene().name);
			Assert.True(ScriptParser.instance.ChapterStarted());
			Assert.Contains("fieldCell", s.Run("show GameField/field"));
			// Restart hands back a new session at the menu, replacing the old one.
			s = game.Restart();
			s.Run("tap Menu/quit");
			Assert.Contains("Do you really want to quit?", s.Run("show messageBox"));
			s.Run("tap messageBox/frame/ok");
			Assert.True(s.Ended);
		}
	}

	// language.txt "de" (with the usual trailing newline) picks the German column; "play" left out of the table shows as its key.
	[Fact]
	public void F4_LanguageFilePicksTheColumn_MissingKeyShowsTheKey()
	{
		// The assets are copied to a fresh temporary folder so the edits below leave the
		// repository's files untouched; the folder is deleted after the game closes.
		var assets = Path.Combine(Path.GetTempPath(), "game-assets-" + System.Guid.NewGuid().ToString("N"));
		foreach (var file in Directory.GetFiles(TestGame.RepoAssets, "*", SearchOption.AllDirectories))
		{
			var to = Path.Combine(assets, Path.GetRelativePath(TestGame.RepoAssets, file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		File.WriteAllText(Path.Combine(assets, "StreamingAssets", "language.txt"), "de\n");
		var table = Path.Combine(assets, "Resources", "localization.txt");
		// Table rows start with their key and a tab, so this drops exactly the row for "play".
		File.WriteAllLines(table, File.ReadAllLines(table).Where(l => !l.StartsWith("play\t")));
		using (var game = new TestGame(assets))
		{
			var s = game.Start("Ann");
			var menu = s.Run("show Menu");
			Assert.Contains("\"Willkommen, Ann\"", menu);
			Assert.Contains("showprofiles <showprofiles> [button]\n    Text \"Profile\"", menu);
			Assert.Contains("play <play> [button]\n    Text \"play\"", menu);
		}
		Directory.Delete(assets, true);
	}

	[Fact]
	public void F5_BoardOptionsSetVolumesSkipTimeSoundMusicScreenCursorCardBackAndCheats()
	{
		using (var game = new TestGame())
		{
			var s = game.Start("Ann");
			// The six key presses spell the cheat word; the volumes, skip time and buttons set
			// here are all read back below.
			s.RunScript("tap Menu/play\nwait 3\ntap GameField/topUI/settings\ntype options/frame/sfxVolume 0.4\ntype options/frame/musicVolume 0.5"
				+ "\ntype options/frame/skipTime 0.5\ntap options/frame/vibrateOff\ntap options/frame/cursorOff\ntap options/frame/cover2"
				+ "\nkey C\nkey H\nkey E\nkey A\nkey T\nkey S\nwait 1");
			// A typed sfx volume of 0.4 shows as 0.2 on the button sound, while the music source
			// takes its 0.5 unchanged.
			Assert.Equal(0.2f, Source("GameField/sfx/btn").volume, 3);
			Assert.Equal(0.5f, Source("GameField/music/dreamland").volume, 3);
			var shown = s.Run("show options");
			Assert.Contains("skipTimer \"50 s\"", shown);
			Assert.Contains("cheatsOn", shown);
			Assert.Contains("cover2 <cover2>", shown);
			Assert.False(Screen.fullScreen);
			Assert.Equal("cursor", Cursor.current.name);
			s.RunScript("tap options/frame/soundOff\ntap options/frame/musicOff\nwait 2");
			Assert.False(Source("GameField/music/dreamland").isPlaying);
			// Stored values are whole percentages: 0.4 becomes 40 and 0.5 becomes 50, shown as "50
			// s" for the skip time; cover2 is stored as back 1.
			Assert.Equal(new[] { 40, 50, 50, 1, 1, 1, 1 }, new[] { "SfxVolume", "MusicVolume", "SkipTime", "NoSound", "NoMusic", "back", "Cheats" }.Select(k => Backend.GetInt(k)));
			// The windowed and cursor choices go to PlayerPrefs directly rather than through
			// Backend.
			Assert.Equal(1, PlayerPrefs.GetInt("windowed"));
			Assert.Equal(1, PlayerPrefs.GetInt("SystemCursor"));
		}
	}

	// In the menu the board's settings button lies under the menu's background (the tap reaches it all the same).
	[Fact]
	public void F5_TheMenuButtonReturnsToTheMenu_WhereItQuitsAfterAsking()
	{
		using (var game = new TestGame())
		{
			var s = game.Start("Ann");
			// Contact us on the board returns to the menu; tapped again from the menu, the same
			// button asks to quit.
			s.RunScript("tap Menu/play\nwait 3\ntap GameField/topUI/settings\ntap options/frame/contactus\nwait 2");
			Assert.Contains("Welcome, Ann", s.Run("show Menu/profileText"));
			s.RunScript("tap GameField/topUI/settings\ntap options/frame/contactus");
			Assert.Contains("Do you really want to quit?", s.Run("show GameField/messageBox"));
			s.Run("tap GameField/messageBox/frame/ok");
			Assert.True(s.Ended);
		}
	}

	// The board's play button starts the mission's mini-game (chapter 1's second mission: the hidden-object scene); the
	// solitaire is started by its entry, Solitaire.Play, as that button does for a solitaire mission. Each pause opens the options.
	[Fact]
	public void F5_MiniGamePausesOpenTheOptions_CardBackTurnsTheCards_EndGameGoesBackToTheBoard()
	{
		using (var game = new TestGame())
		{
			var s = game.Start("Ann");
			s.RunScript("tap Menu/play\nwait 3");
			// Marking the current chapter's key as 1 records its first mission done, so play
			// starts the second mission.
			Backend.SetInt(ScriptParser.instance.GetChapterId(), 1);
			s.RunScript("tap GameField/bottomUI/play\nwait 2\ntap HiddenObject/interface/pause");
			var options = s.Run("show options");
			Assert.Contains("endhand", options);
			// In a mini-game the options offer endhand in place of contactus.
			Assert.DoesNotContain("contactus", options);
			s.RunScript("tap options/frame/endhand\ntap GameField/messageBox/frame/ok\nwait 2");
			Assert.Equal("office", SceneManager.GetActiveScene().name);
			Solitaire.Play("green");
			s.RunScript("wait 2\ntap Solitaire/ui/pause\ntap options/frame/cover3");
			// With cover2 stored as back 1 and cover3 giving cardback_2, each cover number is one
			// above the back it selects.
			Assert.Contains("<cardback_2>", s.Run("show Solitaire/container"));
			// The playing track is picked by the index MusicManager reports, so the volume and
			// mute checks apply to the sound actually heard.
			var track = Commands.Find("MusicManager").GetComponentsInChildren<AudioSource>()[MusicManager.manager.playingTrackIndex];
			s.Run("type options/frame/musicVolume 0.3");
			Assert.True(track.isPlaying);
			Assert.Equal(0.3f, track.volume, 3);
			s.Run("tap options/frame/musicOff");
			Assert.False(track.isPlaying);
			s.RunScript("tap options/frame/endhand\ntap GameField/messageBox/frame/ok\nwait 2");
			Assert.Equal("office", SceneManager.GetActiveScene().name);
		}
	}
}
