// The boot scene (build index 0), as the engine loads it first: the managers that keep themselves across loads (Backend,
// GameManager, ScriptParser with the Lua code and the chapter list, LocalizationLoader with the table, Player, MusicManager,
// AudioManager), the board (GameField with its windows, the story windows, Tutorial and Tooltip: BootScene*.cs), the
// loading overlay and the splash. Backend then writes GameStart and loads "menu"; play there starts the chapter, whose
// PrepareLocation changes to its location scene ("office" for chapter 1). UI coordinates are pixels of a 1366x768 screen.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class BootScene
{
	const float W = 1366f, H = 768f;

	public static void Build()
	{
		// The camera shows the screen's pixels as world units (world (x, y) is screen pixel (x, y)).
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographicSize = H / 2f;
		camera.transform.position = new Vector3(W / 2f, H / 2f, -10f);

		new GameObject("Backend").AddComponent<Backend>();
		new GameObject("GameManager").AddComponent<GameManager>();

		ScriptParser parser = new GameObject("ScriptParser").AddComponent<ScriptParser>();
		parser.commonCode = Resources.Load<TextAsset>("Lua/common");
		parser.chapters = Resources.Load<TextAsset>("Lua/chapters").text
			.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)
			.Select(line => new GameChapterScript { chapterName = line.Trim(), script = Resources.Load<TextAsset>("Lua/" + line.Trim()) })
			.ToArray();

		new GameObject("LocalizationLoader").AddComponent<LocalizationLoader>().lang = Resources.Load<TextAsset>("localization");
		new GameObject("Player").AddComponent<Player>();

		GameObject music = new GameObject("MusicManager");
		Sources(music.transform, "track_1", "track_2", "track_3");
		music.AddComponent<MusicManager>();
		GameObject audio = new GameObject("AudioManager");
		Sources(audio.transform, SfxNames);
		audio.AddComponent<AudioManager>();

		BuildGameField();
		BuildLoading();
		BuildSplash();
	}

	// The sound names the scripts play (GameField.Sfx, AudioManager.Sfx).
	static readonly string[] SfxNames =
	{
		"btn", "button", "window", "merge", "woosh", "box", "order", "missionapply", "newlvl", "chaptertitle", "card", "combo",
		"fail", "found", "gold", "Gems", "hint", "shuffle", "unlock", "hammer1", "wildcard", "win",
	};

	// One child AudioSource a name.
	static AudioSource[] Sources(Transform parent, params string[] names)
	{
		return names.Select(n =>
		{
			GameObject go = new GameObject(n);
			go.transform.SetParent(parent, false);
			return go.AddComponent<AudioSource>();
		}).ToArray();
	}

	// The loading overlay over everything of the boot scene: it shows until the time is known and fades once the chapter
	// has started (Backend.Update); its play/quit menu stays hidden.
	static void BuildLoading()
	{
		GameObject root = Wiring.Ui("Loading", null, W / 2f, H / 2f, W, H);
		root.AddComponent<GraphicRaycaster>();
		Transform r = root.transform;
		Loading loading = root.AddComponent<Loading>();
		loading.canvas = root.AddComponent<CanvasGroup>();
		loading.back = Wiring.Image("back", r, 0, 0, W, H);
		loading.sherlock = Pic("sherlock", r, -350, 0, 400, 600);
		loading.logo = Pic("logo", r, 250, 150, 500, 200);
		loading.version = Label("version", r, 600, -360, 150, 30, Application.version).gameObject;
		loading.icon = Pic("icon", r, 0, -250, 80, 80).gameObject;
		loading.menu = Wiring.Ui("menu", r, 0, -150, 0, 0);
		loading.play = Wiring.Button("play", loading.menu.transform, -120, 0, 200, 70, "play");
		loading.quit = Wiring.Button("quit", loading.menu.transform, 120, 0, 200, 70, "quit_header");
		loading.messageBox = MenuScene.BuildMessageBox(r);
	}

	// The splash screen on top: it shows StreamingAssets/splash0.jpg and splash1.jpg and goes away (at once when absent).
	static void BuildSplash()
	{
		GameObject root = Wiring.Ui("Splash", null, W / 2f, H / 2f, W, H);
		root.AddComponent<GraphicRaycaster>();
		root.AddComponent<Image>();
		root.AddComponent<Splash>();
	}

	// An image that takes no raycasts (pictures, icons, decorations over buttons).
	static Image Pic(string name, Transform parent, float x, float y, float w, float h)
	{
		Image image = Wiring.Image(name, parent, x, y, w, h);
		image.raycastTarget = false;
		return image;
	}

	// A board window that also opens over a mini-game or the menu (the options, the message box): a canvas of its own,
	// sorted above the scenes' canvases, with its raycaster.
	static void OnTop(Component window)
	{
		Canvas canvas = window.gameObject.AddComponent<Canvas>();
		canvas.overrideSorting = true;
		canvas.sortingOrder = 10;
		window.gameObject.AddComponent<GraphicRaycaster>();
	}

	// A text that takes no raycasts.
	static Text Label(string name, Transform parent, float x, float y, float w, float h, string text = "")
	{
		Text t = Wiring.Text(name, parent, x, y, w, h, text);
		t.raycastTarget = false;
		return t;
	}

	// A text showing the translation of the key it holds.
	static Text Key(string name, Transform parent, float x, float y, float w, float h, string key)
	{
		Text t = Label(name, parent, x, y, w, h, key);
		t.gameObject.AddComponent<LocalizedString>();
		return t;
	}

	// A GridLayoutGroup placing the active children from the upper left, `columns` a row. Inside a window whose frame is
	// scaled by `scale` at rest, a child's size scales but its position does not: cells and gaps are given in screen
	// pixels at rest and converted.
	static Transform Grid(string name, Transform parent, float x, float y, float w, float h, float cell, int columns, float scale = 1f)
	{
		GameObject go = Wiring.Ui(name, parent, x, y, w, h);
		GridLayoutGroup grid = go.AddComponent<GridLayoutGroup>();
		grid.cellSize = new Vector2(cell / scale, cell / scale);
		grid.spacing = new Vector2(cell + 10f - cell / scale, cell + 10f - cell / scale);
		grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
		grid.constraintCount = columns;
		return go.transform;
	}

	// A window over the screen, as the board's windows are made: the script's object covers the screen; its first child
	// "back" is a shade with a button that keeps taps from what lies below (scripts with a back button close on it); then
	// the "frame" (image + CanvasGroup) that the script fades and scales to `scale` at rest. Sizes given to the helpers are
	// screen pixels at rest: a child keeps its position while its size scales with the frame.
	sealed class Win
	{
		public readonly Transform root;
		public readonly Button back;
		public readonly RectTransform frame;
		public readonly float scale;
		readonly float w, h;

		public Win(string name, Transform parent, float scale, float w, float h)
		{
			this.scale = scale;
			this.w = w;
			this.h = h;
			root = Wiring.Ui(name, parent, 0, 0, W, H).transform;
			back = Wiring.Image("back", root, 0, 0, W, H).gameObject.AddComponent<Button>();
			back.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
			frame = (RectTransform)Wiring.Image("frame", root, 0, 0, w / scale, h / scale).transform;
			frame.gameObject.AddComponent<CanvasGroup>();
		}

		public T Script<T>() where T : Component
		{
			return root.gameObject.AddComponent<T>();
		}

		public Button Button(string name, float x, float y, float bw, float bh, string label = null, Transform parent = null)
		{
			return Wiring.Button(name, parent ?? frame, x, y, bw / scale, bh / scale, label);
		}

		// The close button in the frame's upper right corner.
		public Button Close()
		{
			return Button("close", w / 2f - 30f, h / 2f - 30f, 44, 44);
		}

		public Text Text(string name, float x, float y, float tw, float th, string text = "", Transform parent = null)
		{
			return Label(name, parent ?? frame, x, y, tw / scale, th / scale, text);
		}

		public Text Key(string name, float x, float y, float tw, float th, string key, Transform parent = null)
		{
			return BootScene.Key(name, parent ?? frame, x, y, tw / scale, th / scale, key);
		}

		public Image Image(string name, float x, float y, float iw, float ih, Transform parent = null)
		{
			return Pic(name, parent ?? frame, x, y, iw / scale, ih / scale);
		}

		public GameObject Ui(string name, float x, float y, float uw, float uh, Transform parent = null)
		{
			return Wiring.Ui(name, parent ?? frame, x, y, uw / scale, uh / scale);
		}

		public InputField Input(string name, float x, float y, float iw, float ih, Transform parent = null)
		{
			return Wiring.Image(name, parent ?? frame, x, y, iw / scale, ih / scale).gameObject.AddComponent<InputField>();
		}

		public Slider Slider(string name, float x, float y, float sw, float sh, Transform parent = null)
		{
			return Wiring.Image(name, parent ?? frame, x, y, sw / scale, sh / scale).gameObject.AddComponent<Slider>();
		}

		public Transform Grid(string name, float x, float y, float gw, float gh, float cell, int columns, Transform parent = null)
		{
			return BootScene.Grid(name, parent ?? frame, x, y, gw, gh, cell, columns, scale);
		}
	}
}
