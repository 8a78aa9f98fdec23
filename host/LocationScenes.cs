// The location scenes the chapter scripts change to ("office", "palace", "garden"): a world seen by the main camera behind
// the board's canvas, with the waypoints, the walkable grid, the characters, the views and the camera targets named as the
// scripts use them. Positions are iso cells (x, y); an object's world position is x - y across and (x + y) / 2 up, as
// LocationCameraBehaviour's Iso2Scr draws them. No entity a script looks at stands at iso (0, 0): world (0, 0, 0) is what
// CameraTo takes for "not found".
// The chapter's state journal (ScriptParser.AddState) is replayed in every scene of the chapter, so a character's last
// recorded cell in one scene is where it stands when the next one loads: the office door is the palace gate's cell and the
// garden's card table is the office desk's cell, so the replay puts them where the scripts set them.
using IsoTools;
using UnityEngine;
using UnityEngine.UI;

public static class LocationScene
{
	public static Vector3 World(float x, float y)
	{
		return new Vector3(x - y, (x + y) / 2f, 0f);
	}

	// The location's root: the walkable grid ('.' walkable, '#' not; row i is y = i, column j is x = j), its background
	// picture, and the main camera over the middle of it, which may be panned over the whole grid and zoomed in and out.
	public static Transform Build(string name, string[] grid)
	{
		GameObject root = new GameObject(name);
		NavigationComponent navigation = root.AddComponent<NavigationComponent>();
		navigation.width = grid[0].Length;
		navigation.height = grid.Length;
		navigation.walkable = new bool[navigation.width * navigation.height];
		for (int y = 0; y < navigation.height; y++)
			for (int x = 0; x < navigation.width; x++)
				navigation.walkable[y * navigation.width + x] = grid[y][x] == '.';

		float w = navigation.width - 1, h = navigation.height - 1;
		Sprite("background", root.transform, w / 2f, h / 2f);

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographicSize = 5f;
		camera.transform.position = World(w / 2f, h / 2f) + new Vector3(0f, 0f, -10f);
		LocationCameraBehaviour behaviour = camera.AddComponent<LocationCameraBehaviour>();
		behaviour.camMin = 3f;
		behaviour.camMax = 8f;
		behaviour.minX = -h;
		behaviour.maxX = w;
		behaviour.minY = 0f;
		behaviour.maxY = (w + h) / 2f;
		return root.transform;
	}

	// A plain picture in the world at cell (x, y): a placeholder sprite named after the object.
	public static GameObject Sprite(string name, Transform parent, float x, float y)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.position = World(x, y);
		go.AddComponent<SpriteRenderer>().sprite = UnityEngine.Sprite.Placeholder(name);
		return go;
	}

	// A waypoint the scripts walk and set characters to.
	public static MovePoint Waypoint(string name, Transform parent, int x, int y)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.position = World(x, y);
		go.AddComponent<IsoObject>().position = new Vector3(x, y, 0f);
		return go.AddComponent<MovePoint>();
	}

	// A character: the iso object with its InteractiveObjectComponent, and the figure with the Animator (Walk plays "Walk"
	// and "Idle" on it), both named by the uid, so that the scripts find it by either.
	public static InteractiveObjectComponent Character(string uid, Transform parent, int x, int y)
	{
		GameObject go = new GameObject(uid);
		go.transform.SetParent(parent, false);
		go.transform.position = World(x, y);
		IsoObject iso = go.AddComponent<IsoObject>();
		iso.position = new Vector3(x, y, 0f);
		InteractiveObjectComponent character = go.AddComponent<InteractiveObjectComponent>();
		character.isoObject = iso;
		character.animator = Sprite(uid, go.transform, x, y).AddComponent<Animator>();
		character.animator.Play("Idle");
		return character;
	}

	// An object the scripts show and hide with SetActive.
	public static View View(string name, Transform parent, float x, float y, bool active)
	{
		GameObject go = Sprite(name, parent, x, y);
		go.SetActive(active);
		return go.AddComponent<View>();
	}

	// A piece of scenery the camera is sent to (MoveCamera, CameraTo).
	public static IsoView Scenery(string name, Transform parent, int x, int y)
	{
		GameObject go = Sprite(name, parent, x, y);
		go.AddComponent<IsoObject>().position = new Vector3(x, y, 0f);
		return go.AddComponent<IsoView>();
	}
}

public static class OfficeScene
{
	// Chapter 1: SetTo sherlock -> wp_desk, drwatson -> wp_door; Walk sherlock -> wp_window (round the desk); MoveTo
	// drwatson -> wp_bookcase; both walk to wp_door; MoveCamera desk, CameraTo drwatson; the letter is shown, then hidden.
	// Chapter 2: SetTo sherlock -> wp_desk, drwatson -> wp_window; Walk sherlock -> wp_window.
	public static void Build()
	{
		Transform office = LocationScene.Build("office", new[]
		{
			"##########",
			"#........#",
			"#..##....#",
			"#..##....#",
			"#........#",
			"#........#",
			"#........#",
			"####.#####",
		});
		LocationScene.Waypoint("wp_door", office, 4, 7);
		LocationScene.Waypoint("wp_desk", office, 2, 3);
		LocationScene.Waypoint("wp_window", office, 8, 2);
		LocationScene.Waypoint("wp_bookcase", office, 1, 5);
		LocationScene.Scenery("desk", office, 3, 2);
		LocationScene.View("letter", office, 4, 3, false);
		LocationScene.Character("sherlock", office, 2, 3);
		// Where the scene puts him when it loads without SetupLocation (back from the search, which chapter 1 starts after
		// MoveTo drwatson -> wp_bookcase, a move the state journal does not record).
		LocationScene.Character("drwatson", office, 1, 5);
	}
}

public static class PalaceScene
{
	// SetTo sherlock, drwatson -> wp_gate, princess -> wp_throne; both walk to wp_hall between the pillars; CameraTo princess;
	// MoveCamera throne; ChangeColor flash; the brooch is shown.
	public static void Build()
	{
		Transform palace = LocationScene.Build("palace", new[]
		{
			"#########",
			"#...#...#",
			"#.......#",
			"#..#.#..#",
			"#.......#",
			"#..#.#..#",
			"#.......#",
			"####.####",
		});
		LocationScene.Waypoint("wp_gate", palace, 4, 7);
		LocationScene.Waypoint("wp_hall", palace, 4, 3);
		LocationScene.Waypoint("wp_throne", palace, 4, 2);
		LocationScene.Scenery("throne", palace, 4, 1);
		LocationScene.View("brooch", palace, 5, 2, false);
		LocationScene.Character("sherlock", palace, 4, 7);
		LocationScene.Character("drwatson", palace, 4, 7);
		LocationScene.Character("princess", palace, 4, 2);

		// The colour flash: a picture over the whole screen, tinted by ChangeColor; on a canvas of its own without a
		// raycaster, so it takes no taps from the board.
		GameObject overlay = Wiring.Ui("overlay", null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
		overlay.AddComponent<Canvas>();
		Image flash = Wiring.Image("flash", overlay.transform, 0, 0, Screen.width, Screen.height);
		flash.raycastTarget = false;
		ChangeColor change = flash.gameObject.AddComponent<ChangeColor>();
		change.time = 1f;
		change.color = new Color(1f, 0.85f, 0.3f);
		flash.gameObject.AddComponent<View>();
	}
}

public static class GardenScene
{
	// SetTo sherlock -> wp_path, princess -> wp_oak; the footprints are shown and the camera moves to them; Walk sherlock ->
	// wp_table round the pond; the footprints are hidden; CameraTo cardtable.
	public static void Build()
	{
		Transform garden = LocationScene.Build("garden", new[]
		{
			"##########",
			"#..#.....#",
			"#........#",
			"#........#",
			"#....##..#",
			"#....##..#",
			"#........#",
			"##########",
		});
		LocationScene.Waypoint("wp_path", garden, 7, 6);
		LocationScene.Waypoint("wp_oak", garden, 4, 1);
		LocationScene.Waypoint("wp_table", garden, 2, 3);
		LocationScene.Sprite("oak", garden, 3, 1);
		LocationScene.Sprite("pond", garden, 5.5f, 4.5f);
		LocationScene.Scenery("cardtable", garden, 1, 2);
		LocationScene.View("footprints", garden, 5, 6, false);
		LocationScene.Character("sherlock", garden, 7, 6);
		LocationScene.Character("princess", garden, 4, 1);
	}
}
