// The commands of the start: each typed line becomes the player's input (pointer, keys, text) or a look at the screen.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
	// Frames run after each input so that its result shows (windows open and close in about half a second).
	public const int SettleFrames = 30;

	public static void Execute(Session s, string line)
	{
		string rest = line.Trim();
		if (rest.Length == 0 || rest.StartsWith("#"))
			return;
		string command = Token(ref rest).ToLowerInvariant();
		switch (command)
		{
			case "tap":
				Tap(s, Unquote(rest));
				break;
			case "drag":
				string from = Token(ref rest);
				Drag(s, from, Unquote(rest));
				break;
			case "key":
				Key(s, rest);
				break;
			case "type":
				string path = Token(ref rest);
				TypeText(s, path, rest);
				break;
			case "wait":
				if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0)
					s.Frames(Math.Max(1, (int)Math.Round(seconds / Time.frameTime)));
				else
					s.Write("error: wait needs a number of seconds, not '" + rest + "'");
				break;
			case "show":
				Show(s, Unquote(rest));
				break;
			case "quit":
				s.quit = true;
				break;
			default:
				s.Write("error: unknown command '" + command + "' (commands: tap, drag, key, type, wait, show, quit)");
				break;
		}
	}

	// The active object with that name, or at that path from a root or from any active object with the first name
	// ("messageBox/frame/ok"); when several match, the first that is not covered on the screen (the one the player sees),
	// else the first (as GameObject.Find). A path starting with "/" starts at a root.
	public static GameObject Find(string path)
	{
		if (string.IsNullOrEmpty(path))
			return null;
		bool fromRoot = path.StartsWith("/");
		string[] parts = path.TrimStart('/').Split(new[] { '/' }, 2);
		GameObject first = null;
		foreach (GameObject go in fromRoot ? Engine.RootObjects : Engine.AllGameObjects)
		{
			if (go.name != parts[0] || !go.activeInHierarchy)
				continue;
			Transform t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
			if (t == null || !t.gameObject.activeInHierarchy)
				continue;
			if (Cover(t.gameObject) == null)
				return t.gameObject;
			if (first == null)
				first = t.gameObject;
		}
		return first;
	}

	// What takes the pointer at the centre of a UI object when that is something else than the object, its parts or parents.
	static GameObject Cover(GameObject go)
	{
		if (!(go.transform is RectTransform))
			return null;
		GameObject hit = PointerInput.HitAt(PointerInput.CenterOf(go));
		return hit == null || hit.transform.IsChildOf(go.transform) || go.transform.IsChildOf(hit.transform) ? null : hit;
	}

	static GameObject Find(Session s, string path)
	{
		GameObject go = Find(path);
		if (go == null)
			s.Write("not found: " + (path == "" ? "(no path given)" : path) + " (no active object with that name or path)");
		return go;
	}

	public static string PathOf(GameObject go)
	{
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent)
			path = t.name + "/" + path;
		return path;
	}

	// Where the pointer goes for an object: the centre of a UI object's rect; for an object in the world, the screen point
	// whose ray from the main camera passes through it (its collider's centre).
	static Vector2 ScreenPoint(GameObject go)
	{
		Camera cam = Camera.main;
		if (go.transform is RectTransform || cam == null)
			return PointerInput.CenterOf(go);
		Collider col = go.GetComponent<Collider>();
		Vector3 world = go.transform.position + (col != null ? col.center : Vector3.zero);
		Vector3 offset = Quaternion.Inverse(cam.transform.rotation) * (world - cam.transform.position);
		float pixelsPerUnit = cam.pixelHeight / (2 * cam.orthographicSize);
		return new Vector2(offset.x * pixelsPerUnit + cam.pixelWidth / 2f, offset.y * pixelsPerUnit + cam.pixelHeight / 2f);
	}

	static void PressAt(GameObject go, Vector2 point)
	{
		PointerInput.Press(go);
		if (!(go.transform is RectTransform))
			Input.SetMousePosition(point);
	}

	static void Tap(Session s, string path)
	{
		GameObject go = Find(s, path);
		if (go == null)
			return;
		Vector2 point = ScreenPoint(go);
		GameObject cover = Cover(go);
		if (cover != null)
			s.Write("note: " + PathOf(go) + " is covered by " + PathOf(cover));
		s.Guard(() => PressAt(go, point));
		s.Frames(1);
		s.Guard(PointerInput.Release);
		s.Frames(1 + SettleFrames);
	}

	static void Drag(Session s, string fromPath, string toPath)
	{
		GameObject from = Find(s, fromPath);
		GameObject to = Find(s, toPath);
		if (from == null || to == null)
			return;
		Vector2 a = ScreenPoint(from);
		Vector2 b = ScreenPoint(to);
		s.Guard(() => PressAt(from, a));
		s.Frames(1);
		const int steps = 10;
		for (int i = 1; i <= steps; i++)
		{
			Vector3 p = Vector3.Lerp(a, b, i / (float)steps);
			s.Guard(() => PointerInput.MoveTo((Vector2)p));
			s.Frames(1);
		}
		s.Guard(() => PointerInput.MoveTo(to));
		if (!(to.transform is RectTransform))
			Input.SetMousePosition(b);
		s.Frames(1);
		s.Guard(PointerInput.Release);
		s.Frames(2 + SettleFrames);
	}

	static void Key(Session s, string name)
	{
		if (!Enum.TryParse(name, true, out KeyCode key) || !Enum.IsDefined(typeof(KeyCode), key) || key == KeyCode.None)
		{
			s.Write("error: unknown key '" + name + "' (keys: " + string.Join(", ", Enum.GetNames(typeof(KeyCode)).Skip(1)) + ")");
			return;
		}
		Input.PressKey(key);
		s.Frames(1 + SettleFrames);
	}

	// Text into an input field, or a number into a slider.
	static void TypeText(Session s, string path, string text)
	{
		GameObject go = Find(s, path);
		if (go == null)
			return;
		InputField field = go.GetComponent<InputField>();
		Slider slider = go.GetComponent<Slider>();
		if (field != null)
			s.Guard(() => field.text = text);
		else if (slider != null && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
			s.Guard(() => slider.value = value);
		else
		{
			s.Write("error: " + path + (slider != null ? " is a slider: type a number" : " is not an input field or a slider"));
			return;
		}
		s.Frames(1 + SettleFrames);
	}

	// The active objects under the path (every root when none), indented by depth, each with what it shows; objects that
	// show nothing and hold nothing that does are left out.
	static void Show(Session s, string path)
	{
		StringBuilder text = new StringBuilder();
		if (path == "")
		{
			foreach (GameObject root in Engine.RootObjects)
				if (root.activeSelf)
					Show(root, 0, false, text);
		}
		else
		{
			GameObject go = Find(s, path);
			if (go == null)
				return;
			Show(go, 0, true, text);
		}
		s.Write(text.Length > 0 ? text.ToString().TrimEnd('\n') : "(nothing shown)");
	}

	static bool Show(GameObject go, int depth, bool always, StringBuilder text)
	{
		string what = Describe(go);
		StringBuilder children = new StringBuilder();
		bool any = false;
		foreach (Transform child in go.transform)
			if (child.gameObject.activeSelf)
				any |= Show(child.gameObject, depth + 1, false, children);
		if (!always && !any && what == "")
			return false;
		text.Append(new string(' ', depth * 2)).Append(go.name).Append(what).Append('\n').Append(children);
		return true;
	}

	static string Describe(GameObject go)
	{
		StringBuilder d = new StringBuilder();
		Text label = go.GetComponent<Text>();
		if (label != null && label.enabled && label.text != "")
			d.Append(" \"" + label.text.Replace("\n", "\\n") + "\"");
		TextMesh mesh = go.GetComponent<TextMesh>();
		if (mesh != null && mesh.text != "")
			d.Append(" \"" + mesh.text.Replace("\n", "\\n") + "\"");
		InputField field = go.GetComponent<InputField>();
		if (field != null)
			d.Append(" [input \"" + field.text + "\"]");
		Image image = go.GetComponent<Image>();
		if (image != null && image.enabled && image.sprite != null)
			d.Append(" <" + Name(image.sprite) + (image.fillAmount < 1 ? " " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "") + ">");
		RawImage raw = go.GetComponent<RawImage>();
		if (raw != null && raw.enabled && raw.texture != null)
			d.Append(" <" + Name(raw.texture) + ">");
		SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
		if (sprite != null && sprite.enabled && sprite.sprite != null)
			d.Append(" <" + Name(sprite.sprite) + ">");
		Button button = go.GetComponent<Button>();
		if (button != null)
			d.Append(button.isActiveAndEnabled && button.IsInteractable() ? " [button]" : " [button off]");
		Slider slider = go.GetComponent<Slider>();
		if (slider != null)
			d.Append(" [slider " + slider.value.ToString("0.00", CultureInfo.InvariantCulture) + "]");
		CanvasGroup group = go.GetComponent<CanvasGroup>();
		if (group != null && group.enabled && group.alpha < 1)
			d.Append(" (alpha " + group.alpha.ToString("0.00", CultureInfo.InvariantCulture) + ")");
		return d.ToString();
	}

	static string Name(UnityEngine.Object o) => o.name != "" ? o.name : "unnamed";

	// The next word, or a "quoted name" with spaces.
	static string Token(ref string rest)
	{
		rest = rest.TrimStart();
		int end;
		string token;
		if (rest.StartsWith("\"") && (end = rest.IndexOf('"', 1)) > 0)
		{
			token = rest.Substring(1, end - 1);
			rest = rest.Substring(end + 1);
		}
		else
		{
			end = rest.IndexOfAny(new[] { ' ', '\t' });
			token = end < 0 ? rest : rest.Substring(0, end);
			rest = end < 0 ? "" : rest.Substring(end + 1);
		}
		rest = rest.TrimStart();
		return token;
	}

	static string Unquote(string s)
	{
		s = s.Trim();
		return s.Length >= 2 && s.StartsWith("\"") && s.EndsWith("\"") ? s.Substring(1, s.Length - 2) : s;
	}
}
