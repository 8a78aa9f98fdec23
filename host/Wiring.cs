// The scene builders' shared helpers: UI objects with screen-pixel rects, buttons, texts, assets, and the one wiring helper
// that gives a script's empty object references plain child objects named after the fields.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Wiring
{
	// Every serialized field (public or [SerializeField], not [HideInInspector]) of a GameObject or Component type that is
	// still null gets a child named after the field: a GameObject, its transform, or that component added to it (a script
	// added so is wired in turn, down to depth levels). The child has a RectTransform of size zero, so it takes no raycasts.
	// Arrays and lists are left as they are: their content is set by the scene builders.
	public static void Wire(Component component, int depth = 3)
	{
		for (Type t = component.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type type = f.FieldType;
				if (f.IsInitOnly || f.IsNotSerialized || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null
					|| f.GetCustomAttribute<HideInInspector>() != null || type.IsAbstract
					|| type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)
					|| (Object)f.GetValue(component) != null)
					continue;
				GameObject child = Ui(f.Name, component.transform, 0, 0, 0, 0);
				if (type == typeof(GameObject))
				{
					f.SetValue(component, child);
					continue;
				}
				Component added = typeof(Transform).IsAssignableFrom(type) ? child.transform : child.AddComponent(type);
				f.SetValue(component, added);
				if (depth > 1 && added is MonoBehaviour && type.Assembly != typeof(Object).Assembly)
					Wire(added, depth - 1);
			}
	}

	// A UI object under parent (a root when null): its centre at (x, y) pixels from the parent's position, w by h pixels.
	public static GameObject Ui(string name, Transform parent, float x, float y, float w, float h)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		RectTransform rt = (RectTransform)go.transform;
		rt.SetParent(parent, false);
		rt.anchoredPosition = new Vector2(x, y);
		rt.sizeDelta = new Vector2(w, h);
		return go;
	}

	// A root covering the screen, with a Canvas and a GraphicRaycaster (taps and the scripts' raycasts find its graphics).
	public static GameObject Canvas(string name)
	{
		GameObject go = Ui(name, null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
		go.AddComponent<GraphicRaycaster>();
		return go;
	}

	// An image with a blank placeholder sprite named after the object.
	public static Image Image(string name, Transform parent, float x, float y, float w, float h)
	{
		Image image = Ui(name, parent, x, y, w, h).AddComponent<Image>();
		image.sprite = Sprite.Placeholder(name, w, h);
		return image;
	}

	public static Text Text(string name, Transform parent, float x, float y, float w, float h, string text)
	{
		Text t = Ui(name, parent, x, y, w, h).AddComponent<Text>();
		t.text = text;
		return t;
	}

	// A button with its image; a label, when given, is a localization key shown by a child "Text" with LocalizedString.
	public static Button Button(string name, Transform parent, float x, float y, float w, float h, string label = null)
	{
		Button button = Image(name, parent, x, y, w, h).gameObject.AddComponent<Button>();
		if (label != null)
			Text("Text", button.transform, 0, 0, w, h, label).gameObject.AddComponent<LocalizedString>();
		return button;
	}

	// A text file under Assets (path relative to it), named after the file as the engine names its assets.
	public static TextAsset Asset(string path)
	{
		TextAsset asset = new TextAsset(File.ReadAllText(Path.Combine(Application.dataPath, path)));
		asset.name = Path.GetFileNameWithoutExtension(path);
		return asset;
	}
}
