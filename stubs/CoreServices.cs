// Stand-in for the engine's services: PlayerPrefs (a file), Resources (Assets/Resources), Application, Debug, Input, Camera, Screen, assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static bool dirty;
		// The file lies under Application.persistentDataPath, which the environment variable GAME_DATA_PATH moves.
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
		static Dictionary<string, object> Values => values ?? (values = Read());

		static Dictionary<string, object> Read()
		{
			var d = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return d;
			foreach (var line in File.ReadAllLines(FilePath))
			{
				var p = line.Split('\t');
				if (p.Length < 3) continue;
				var key = Uri.UnescapeDataString(p[1]);
				var v = Uri.UnescapeDataString(p[2]);
				d[key] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
			}
			return d;
		}

		public static void Save()
		{
			if (values == null) return;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, values.Select(kv =>
				(kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" +
				Uri.EscapeDataString(kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString())));
			dirty = false;
		}
		internal static void Flush() { if (dirty) Save(); }
		internal static void Reload() => values = null;

		static void Set(string key, object v) { Values[key] = v; dirty = true; }
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value);
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) { if (Values.Remove(key)) dirty = true; }
		public static void DeleteAll() { Values.Clear(); dirty = true; }
	}

	public static class Resources
	{
		static string Root => Path.Combine(Application.dataPath, "Resources");

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type type)
		{
			var dir = Path.GetDirectoryName(Path.Combine(Root, path));
			if (!Directory.Exists(dir)) return null;
			var file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault();
			return file == null ? null : FromFile(file, type);
		}
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new T[0];
			return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f).Select(f => FromFile(f, typeof(T))).OfType<T>().ToArray();
		}
		static Object FromFile(string file, Type type)
		{
			bool image = file.EndsWith(".png") || file.EndsWith(".jpg");
			Object o = null;
			// Images load as blank 2 by 2 textures or sprites without reading the file's pixels.
			// Only textures, sprites and text assets load at all, so other asset types give null,
			// unlike Unity.
			if (image && type.IsAssignableFrom(typeof(Texture2D))) o = new Texture2D(2, 2);
			else if (image && type.IsAssignableFrom(typeof(Sprite))) o = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
			else if (!image && type.IsAssignableFrom(typeof(TextAsset))) o = new TextAsset(File.ReadAllText(file));
			if (o != null) o.name = Path.GetFileNameWithoutExtension(file);
			return o;
		}
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var found = Engine.Find(type, true).ToArray();
			var a = (Object[])Array.CreateInstance(type, found.Length);
			Array.Copy(found, a, found.Length);
			return a;
		}
	}

	public static class Application
	{
		// The folder of Assets/; the environment variable GAME_ASSETS_PATH moves it.
		public static string dataPath => Environment.GetEnvironmentVariable("GAME_ASSETS_PATH") ?? Path.GetFullPath("Assets");
		public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
		public static string persistentDataPath => Environment.GetEnvironmentVariable("GAME_DATA_PATH") ??
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "merge-game");
		public static string version = "1.0";
		public static int targetFrameRate = -1;
		public static List<string> openedUrls = new List<string>();
		/// <summary>
		/// The URL is only recorded and logged; nothing is opened, unlike Unity.
		/// </summary>
		public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL " + url); }
		public static void Quit()
		{
			PlayerPrefs.Save();
			Engine.QuitRequested = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Engine.Write(message?.ToString());
		public static void LogError(object message) => Engine.Write("error: " + message);
		public static void LogException(Exception e) => Engine.Write("exception: " + e);
	}

	public enum KeyCode { None, Space, A, C, E, G, H, Q, S, T, W, LeftArrow, RightArrow, Escape }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
		public Vector2 deltaPosition;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
		static readonly bool[] buttons = new bool[3], buttonsDown = new bool[3], buttonsUp = new bool[3];
		static float scroll;
		public static Vector3 mousePosition { get; private set; }
		/// <summary>
		/// Touch input is never reported here, unlike Unity on touch devices.
		/// </summary>
		public static int touchCount => 0;
		public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		/// <summary>
		/// Nothing adds to held, so GetKey is true only in the frame a key was pressed, unlike
		/// Unity, which reports it for every frame the key is down.
		/// </summary>
		public static bool GetKey(KeyCode key) => held.Contains(key) || down.Contains(key);
		public static bool GetMouseButton(int button) => buttons[button];
		public static bool GetMouseButtonDown(int button) => buttonsDown[button];
		public static bool GetMouseButtonUp(int button) => buttonsUp[button];
		/// <summary>
		/// Any other axis gives 0 here, unlike Unity, which returns the axis value or throws for an
		/// axis that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0;

		// Host-facing: the input of the next frame.
		public static void SetMousePosition(Vector3 p) => mousePosition = p;
		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed && !buttons[button]) buttonsDown[button] = true;
			if (!pressed && buttons[button]) buttonsUp[button] = true;
			buttons[button] = pressed;
		}
		public static void PressKey(KeyCode key) => down.Add(key);
		public static void Scroll(float delta) => scroll = delta;
		internal static void EndFrame()
		{
			down.Clear();
			scroll = 0;
			for (int i = 0; i < 3; i++) buttonsDown[i] = buttonsUp[i] = false;
		}
		internal static void Reset()
		{
			EndFrame();
			held.Clear();
			for (int i = 0; i < 3; i++) buttons[i] = false;
			mousePosition = Vector3.zero;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
	}

	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public bool orthographic = true;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public static Camera main => (Camera)Engine.Find(typeof(Camera), false).FirstOrDefault(c => c.CompareTagSafe("MainCamera"));
		public Ray ScreenPointToRay(Vector3 p)
		{
			// The ray is always built as for an orthographic camera, even when orthographic is
			// false, unlike Unity, which casts a perspective ray from such a camera.
			float unitsPerPixel = 2 * orthographicSize / pixelHeight;
			var offset = new Vector3((p.x - pixelWidth / 2f) * unitsPerPixel, (p.y - pixelHeight / 2f) * unitsPerPixel, 0);
			return new Ray(transform.position + transform.rotation * offset, transform.forward);
		}
	}

	static class TagExtensions
	{
		public static bool CompareTagSafe(this Object o, string tag) => o is Component c && c.gameObject.tag == tag;
	}

	public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
	public static class Screen
	{
		public static int width { get; private set; } = 1366;
		public static int height { get; private set; } = 768;
		public static bool fullScreen { get; private set; }
		public static void SetResolution(int w, int h, bool full)
		{
			width = w;
			height = h;
			fullScreen = full;
		}
	}

	public enum CursorMode { Auto, ForceSoftware }
	public static class Cursor
	{
		public static Texture2D current { get; private set; }
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) => current = texture;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier => Environment.MachineName + "-" + Environment.UserName;
		public static string deviceName => Environment.MachineName;
		public static string deviceModel => "PC";
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}

	public static class ScreenCapture
	{
		/// <summary>
		/// No image file is written, unlike Unity.
		/// </summary>
		public static void CaptureScreenshot(string filename) => Debug.Log("screenshot " + filename);
	}

	public class TextAsset : Object
	{
		public TextAsset() : this("") { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
		public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public enum TextureFormat { ARGB32, RGBA32, RGB24 }
	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}
		public Color[] GetPixels(int miplevel = 0) => (Color[])pixels.Clone();
		public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
		public void Apply() { }
		/// <summary>
		/// Returns no bytes, unlike Unity, which returns the PNG-encoded image.
		/// </summary>
		public byte[] EncodeToPNG() => new byte[0];
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect textureRect { get; private set; }
		public Rect rect => textureRect;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, textureRect = rect, name = texture?.name ?? "" };
		// Host-facing: a blank placeholder for missing art.
		public static Sprite Placeholder(string name, float width = 100, float height = 100) =>
			new Sprite { texture = new Texture2D((int)width, (int)height), textureRect = new Rect(0, 0, width, height), name = name };
	}
}
