// The story windows of the boot scene (children of GameField, so kept with it; each hides itself in Start and is found
// through its static instance): the mission window (Tasks), the new-mission notice (NewTask), the dialog (Talk, with a
// figure a character uid and its emotions), the chapter title, the chapter text (ChapterBegin), the location caption, the
// investigation-complete reward and the video player; then the tutorial overlay and the tooltip on top of the board.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public static partial class BootScene
{
	// The characters a dialog shows (the uids Say uses) and their emotions; a missing emotion shows "default".
	static readonly string[] Speakers = { "sherlock", "drwatson", "princess" };
	static readonly string[] Emotions = { "default", "happy", "surprised", "sad" };

	static void BuildStoryWindows(Transform parent)
	{
		BuildTasks(parent);
		BuildNewTask(parent);
		BuildTalk(parent);
		BuildChapterTitle(parent);
		BuildChapterBegin(parent);
		BuildLocationCaption(parent);
		BuildInvestigationComplete(parent);
		BuildVideoPlayer(parent);
	}

	// The mission window: chapter, progress, the task and its action checkboxes, the stars; "ok" spends a star on the
	// mission.
	static void BuildTasks(Transform parent)
	{
		Win w = new Win("Tasks", parent, 1.84f, 900, 580);
		Tasks tasks = w.Script<Tasks>();
		tasks.frame = w.frame;
		tasks.back = w.back;
		tasks.close = w.Close();
		tasks.chapterNumber = w.Text("chapterNumber", 0, 250, 500, 36);
		tasks.chapterTitle = w.Text("chapterTitle", 0, 210, 600, 40);
		tasks.chapterCover = w.Image("chapterCover", -230, 80, 360, 200);
		tasks.missionCover = w.Image("missionCover", 230, 80, 360, 200);
		tasks.investigationProgress = w.Image("investigationProgress", -80, -40, 500, 20);
		tasks.chapterProgress = w.Text("chapterProgress", 250, -40, 100, 30);
		tasks.missionTask = w.Text("missionTask", 0, -90, 700, 50);
		tasks.checkboxBg = new GameObject[4];
		tasks.checkbox = new GameObject[4];
		for (int i = 0; i < tasks.checkboxBg.Length; i++)
		{
			tasks.checkboxBg[i] = w.Image("checkboxBg" + (i + 1), -120 + 80 * i, -150, 50, 50).gameObject;
			tasks.checkbox[i] = w.Image("checkbox", 0, 0, 40, 40, tasks.checkboxBg[i].transform).gameObject;
		}
		tasks.star = w.Image("star", -330, -230, 50, 50).gameObject;
		tasks.coins = w.Text("coins", -270, -230, 80, 40);
		tasks.starTo = w.Ui("starTo", 200, -230, 0, 0);
		tasks.ok = w.Button("ok", 200, -230, 240, 60, "ok");
		tasks.hand = w.Image("hand", 280, -260, 60, 60).gameObject;
		tasks.topUI = w.Ui("topUI", 0, 0, 0, 0).transform;
	}

	static void BuildNewTask(Transform parent)
	{
		GameObject go = Wiring.Ui("NewTask", parent, 0, 0, W, H);
		NewTask task = go.AddComponent<NewTask>();
		task.frame = (RectTransform)Wiring.Image("frame", go.transform, 100, 200, 420, 120).transform;
		Key("title", task.frame, 0, 40, 400, 30, "newmission");
		task.missionCover = Pic("missionCover", task.frame, -160, -15, 80, 80);
		task.missionTask = Label("missionTask", task.frame, 40, -15, 300, 60);
	}

	// The dialog box at the bottom, with the speakers' figures above it; "next" goes on.
	static void BuildTalk(Transform parent)
	{
		Win w = new Win("Talk", parent, 0.8f, 1100, 240);
		w.frame.anchoredPosition = new Vector2(0, -250);
		Talk talk = w.Script<Talk>();
		talk.frame = w.frame;
		talk.characters = new GameObject[Speakers.Length];
		for (int i = 0; i < Speakers.Length; i++)
		{
			GameObject figure = w.Ui(Speakers[i], Speakers[i] == "princess" ? -380 : 380, 330, 260, 380);
			foreach (string emotion in Emotions)
				w.Image(emotion, 0, 0, 260, 380, figure.transform);
			talk.characters[i] = figure;
		}
		talk.nameLeftObject = w.Image("nameLeftObject", -380, 100, 240, 44).gameObject;
		talk.nameLeft = w.Text("nameLeft", 0, 0, 240, 44, "", talk.nameLeftObject.transform);
		talk.nameRightObject = w.Image("nameRightObject", 380, 100, 240, 44).gameObject;
		talk.nameRight = w.Text("nameRight", 0, 0, 240, 44, "", talk.nameRightObject.transform);
		talk.text = w.Text("text", 0, -10, 900, 120);
		talk.skip = w.Button("skip", -450, -80, 160, 50, "skip");
		talk.next = w.Button("next", 450, -80, 160, 50, "next");
	}

	// A full-screen card (chapter title, chapter text, location caption): the backdrop "back" is the button that closes
	// it and carries the CanvasGroup the script fades; the texts are on it.
	static Button Card(string name, Transform parent)
	{
		GameObject go = Wiring.Ui(name, parent, 0, 0, W, H);
		Button back = Wiring.Button("back", go.transform, 0, 0, W, H);
		back.GetComponent<Image>().color = Color.black;
		back.gameObject.AddComponent<CanvasGroup>();
		return back;
	}

	static void BuildChapterTitle(Transform parent)
	{
		Button back = Card("ChapterTitle", parent);
		ChapterTitle title = back.transform.parent.gameObject.AddComponent<ChapterTitle>();
		title.back = back;
		title.chapterNumber = Label("chapterNumber", back.transform, 0, 80, 800, 50);
		title.chapterTitle = Label("chapterTitle", back.transform, 0, 0, 1000, 80);
		title.tapToContinue = Key("tapToContinue", back.transform, 0, -250, 400, 40, "taptocontinue");
	}

	static void BuildChapterBegin(Transform parent)
	{
		Button back = Card("ChapterBegin", parent);
		ChapterBegin begin = back.transform.parent.gameObject.AddComponent<ChapterBegin>();
		begin.back = back;
		begin.chapterTitle = Label("chapterTitle", back.transform, 0, 0, 1000, 300);
	}

	static void BuildLocationCaption(Transform parent)
	{
		Button back = Card("LocationCaption", parent);
		LocationCaption caption = back.transform.parent.gameObject.AddComponent<LocationCaption>();
		caption.back = back;
		caption.chapterNumber = Label("chapterNumber", back.transform, 0, 80, 800, 50);
		caption.chapterTitle = Label("chapterTitle", back.transform, 0, 0, 1000, 80);
		caption.tapToContinue = Key("tapToContinue", back.transform, 0, -250, 400, 40, "taptocontinue");
	}

	// The case's reward: the gems are paid when it shows; "play" goes on.
	static void BuildInvestigationComplete(Transform parent)
	{
		Win w = new Win("InvestigationComplete", parent, 1.56f, 600, 420);
		InvestigationComplete complete = w.Script<InvestigationComplete>();
		complete.frame = w.frame;
		w.Key("title", 0, 160, 400, 40, "investigationcomplete");
		complete.animBox = w.Image("box", 0, 40, 160, 140).gameObject.AddComponent<Animation>();
		complete.reward = w.Text("reward", 0, -60, 200, 40);
		complete.play = w.Button("play", 0, -150, 220, 60, "continue");
	}

	// The intro video: a clip of six seconds with two subtitles; skip shows after three seconds.
	static void BuildVideoPlayer(Transform parent)
	{
		Image screen = Wiring.Image("GameVideoPlayer", parent, 0, 0, W, H);
		screen.color = Color.black;
		Transform t = screen.transform;
		GameVideoPlayer player = screen.gameObject.AddComponent<GameVideoPlayer>();
		player.videoPlayer = screen.gameObject.AddComponent<VideoPlayer>();
		player.videoPlayer.clip = new VideoClip { length = 6 };
		player.videoPlayer.clip.name = "intro";
		player.audioSource = screen.gameObject.AddComponent<AudioSource>();
		player.texture = Wiring.Ui("texture", t, 0, 0, W, H).AddComponent<RawImage>();
		player.subtitle = Label("subtitle", t, 0, -300, 1000, 60);
		player.subtitlecenter = Label("subtitlecenter", t, 0, 0, 1000, 60);
		player.skip = Wiring.Button("skip", t, 580, -330, 160, 60, "skip");
		player.subtitles = new List<GameVideoPlayerSubtitle>
		{
			new GameVideoPlayerSubtitle { start = 0.5f, end = 2.5f, subtitle = "video_intro_1" },
			new GameVideoPlayerSubtitle { start = 2.5f, end = 4.5f, subtitle = "video_intro_2" },
		};
	}

	// The tutorial overlay: a tap anywhere ("tap") goes on; the text, the focus frame and the hand take no taps. It is
	// active at the start (its Awake sets the instance); GameField.Start closes it.
	static void BuildTutorial(Transform parent)
	{
		GameObject go = Wiring.Ui("Tutorial", parent, 0, 0, W, H);
		Tutorial tutorial = go.AddComponent<Tutorial>();
		tutorial.cg = go.AddComponent<CanvasGroup>();
		tutorial.tap = Wiring.Button("tap", go.transform, 0, 0, W, H);
		tutorial.tap.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.3f);
		tutorial.focus = (RectTransform)Pic("focus", go.transform, 0, 0, 100, 100).transform;
		tutorial.hand = Pic("hand", go.transform, 0, 0, 60, 60).transform;
		tutorial.text = Label("text", go.transform, 0, 250, 800, 80);
	}

	static void BuildTooltip(Transform parent)
	{
		Image tip = Pic("Tooltip", parent, 0, 0, 300, 80);
		tip.gameObject.AddComponent<Tooltip>().text = Label("text", tip.transform, 0, 0, 300, 80);
	}
}
