// The hidden-object scene "ho_study" (a mission's PlayLevel with "ho:ho_study" loads it through GameField.PlayHO): the
// picture (HiddenObjectScene: the background "bg", the targets and their shadows), the interface (HOInterface and the
// children it finds by name: the list of six labels, items left, the hint with its reload bar, the lens, pause, the
// markers it copies), the win window and the fader. The screen is Screen.width by Screen.height pixels; every position
// below is from the centre of the screen. Continue in the win window goes back to the board (Solitaire.EndGame).
// The names HOInterface looks up are fixed; "hint" is also a sound of the boot scene, so a typed tap says "interface/hint".
using UnityEngine;
using UnityEngine.UI;

public static class HiddenObjectScenes
{
	// The targets of the study, where they lie in the picture; HOInterface labels each with the key "ho_study_<name>".
	static readonly (string name, float x, float y)[] Study =
	{
		("key", -500, 200), ("pipe", -300, -120), ("lens", -100, 250), ("hat", 150, -110),
		("violin", 300, 150), ("clock", 520, -60), ("book", -480, -40), ("candle", 460, 280),
	};

	public static void Build()
	{
		Camera();
		GameObject root = Wiring.Canvas("HiddenObject");
		Picture(root.transform, Study);
		Interface(root.transform);
		WinWindow(root.transform);
		Fader(root.transform);
	}

	// The scene's main camera (the scripts measure the screen through Camera.main).
	public static void Camera()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
	}

	// A picture that takes no taps (markers, overlays), so that what lies below it is tapped.
	public static Image Decor(string name, Transform parent, float x, float y, float w, float h)
	{
		Image image = Wiring.Image(name, parent, x, y, w, h);
		image.raycastTarget = false;
		return image;
	}

	// The picture over the whole screen: the background, which takes the wrong taps, then each target's shadow and the
	// target (HiddenObjectScene makes the targets buttons in its Start).
	static void Picture(Transform parent, (string name, float x, float y)[] targets)
	{
		GameObject scene = Wiring.Ui("scene", parent, 0, 0, Screen.width, Screen.height);
		Wiring.Image("bg", scene.transform, 0, 0, Screen.width, Screen.height);
		foreach (var t in targets)
		{
			Image shadow = Wiring.Image(t.name + "_shadow", scene.transform, t.x + 6, t.y - 6, 90, 90);
			shadow.color = new Color(0f, 0f, 0f, 0.3f);
			Wiring.Image(t.name, scene.transform, t.x, t.y, 90, 90);
		}
		scene.AddComponent<HiddenObjectScene>();
	}

	// HOInterface's children: "time" and "score" at the top, "pause" at the top right (above the picture's tap area, the
	// middle 12 %..95 % of the height), "hint" at the bottom right, and the bottom "panel" with the labels, items left,
	// the lens button and the tutorial tooltip; the markers it copies ("wrong", "bonus", "hintimage", "hintDifference"),
	// the lens ("zoom" with its "mask", taps pass through it) and the unused spot-the-difference parts.
	static void Interface(Transform parent)
	{
		float top = Screen.height / 2f - 20;
		GameObject gui = Wiring.Ui("interface", parent, 0, 0, Screen.width, Screen.height);
		gui.AddComponent<CanvasGroup>();

		GameObject time = Wiring.Ui("time", gui.transform, -Screen.width / 2f + 120, top, 200, 36);
		Wiring.Text("text", time.transform, 0, 0, 200, 36, "");
		GameObject score = Wiring.Ui("score", gui.transform, -Screen.width / 2f + 340, top, 240, 36);
		Wiring.Text("text", score.transform, 0, 0, 240, 36, "");
		Wiring.Button("pause", gui.transform, Screen.width / 2f - 40, top, 40, 36);

		GameObject panel = Wiring.Image("panel", gui.transform, 0, -Screen.height / 2f + 36, Screen.width, 72).gameObject;
		Wiring.Text("left", panel.transform, -Screen.width / 2f + 90, 0, 160, 60, "");
		for (int i = 1; i <= 6; i++)
		{
			float x = -400 + (i - 1) % 3 * 230, y = i <= 3 ? 16 : -16;
			Wiring.Text("item" + i, panel.transform, x, y, 220, 30, "");
			Decor("sil" + i, panel.transform, x, y, 30, 30);
		}
		Wiring.Button("zoombutton", panel.transform, 360, 0, 64, 64);
		Wiring.Ui("difference", panel.transform, -100, 0, 300, 60);
		GameObject tooltip = Wiring.Image("tooltip", panel.transform, 0, 110, 600, 80).gameObject;
		Wiring.Text("text", tooltip.transform, 0, 0, 580, 70, "");

		Button hint = Wiring.Button("hint", gui.transform, Screen.width / 2f - 90, -Screen.height / 2f + 40, 120, 64, "hint");
		Decor("hintreload", hint.transform, 0, -28, 110, 8);

		GameObject wrong = Decor("wrong", gui.transform, 0, 0, 60, 60).gameObject;
		wrong.AddComponent<CanvasGroup>();
		wrong.AddComponent<Wrong>();
		GameObject bonus = Decor("bonus", gui.transform, 0, 0, 80, 40).gameObject;
		Wiring.Text("multiplier", bonus.transform, 0, 30, 80, 30, "").raycastTarget = false;
		Decor("hintimage", gui.transform, 0, 0, 120, 120).gameObject.AddComponent<Hint>();
		Decor("hintDifference", gui.transform, 0, 0, 120, 120).gameObject.AddComponent<Hint>();

		GameObject zoom = Decor("zoom", gui.transform, 0, 0, 300, 300).gameObject;
		zoom.AddComponent<CanvasGroup>().blocksRaycasts = false;
		Wiring.Ui("mask", zoom.transform, 0, 0, 300, 300);

		Wiring.Ui("differenceHO", gui.transform, 0, 0, Screen.width, Screen.height);
		Wiring.Ui("differenceHOMask", gui.transform, 0, 0, Screen.width, Screen.height);
		gui.AddComponent<HOInterface>();
	}

	// The win window (Win: shown by the scene's script with the gems won; continue pays them with a star and goes back to
	// the board). Also the solitaire's.
	public static void WinWindow(Transform parent)
	{
		GameObject go = Wiring.Ui("winWindow", parent, 0, 0, Screen.width, Screen.height);
		go.AddComponent<CanvasGroup>();
		Win win = go.AddComponent<Win>();
		win.bg = Wiring.Image("bg", go.transform, 0, 0, Screen.width, Screen.height).gameObject;
		win.bg.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.6f);
		Wiring.Text("title", go.transform, 0, 260, 600, 80, "win").gameObject.AddComponent<LocalizedString>();
		win.jenny = Decor("jenny", go.transform, -400, 0, 300, 500).gameObject;
		win.star = Decor("star", go.transform, 0, 120, 120, 120).gameObject;
		win.star.AddComponent<StarAnimator>();
		win.coin = Decor("coin", go.transform, -60, 0, 60, 60).gameObject;
		win.goldWin = Wiring.Text("goldWin", go.transform, 40, 0, 120, 60, "");
		win.targetStar = Decor("targetStar", go.transform, Screen.width / 2f - 200, Screen.height / 2f - 40, 50, 50).gameObject;
		win.stars = Wiring.Text("stars", go.transform, Screen.width / 2f - 120, Screen.height / 2f - 40, 100, 50, "");
		win.targetCoin = Decor("targetCoin", go.transform, Screen.width / 2f - 400, Screen.height / 2f - 40, 50, 50).gameObject;
		win.btnContinue = Wiring.Button("continue", go.transform, 0, -200, 320, 80, "continue");
		win.taptocontinue = Wiring.Text("taptocontinue", go.transform, 0, -280, 600, 50, "taptocontinue").gameObject;
		win.taptocontinue.AddComponent<LocalizedString>();
		Wiring.Wire(win);
	}

	// The fader over everything: it fades the scene in when it loads and out when the win window's continue goes back.
	public static void Fader(Transform parent)
	{
		Image image = Wiring.Image("fader", parent, 0, 0, Screen.width, Screen.height);
		image.color = Color.black;
		image.gameObject.AddComponent<CanvasGroup>();
		image.gameObject.AddComponent<Fader>();
	}
}
