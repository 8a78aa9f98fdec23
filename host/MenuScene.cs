// The "menu" scene: the main menu (welcome text, play, profiles, quit) with the profiles, new-profile and message windows.
// Window frames are scaled by their scripts (message box about 2x, new profile 1x, profiles 0.8x at rest): a child keeps its
// position and its size scales, so the sizes below are the unscaled ones.
using UnityEngine;
using UnityEngine.UI;

public static class MenuScene
{
	public static void Build()
	{
		// The scene's camera, as the boot scene's: world (x, y) is screen pixel (x, y).
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographicSize = Screen.height / 2f;
		camera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10f);

		GameObject root = Wiring.Canvas("Menu");
		Wiring.Image("background", root.transform, 0, 0, Screen.width, Screen.height);
		Menu menu = root.AddComponent<Menu>();
		menu.profileText = Wiring.Text("profileText", root.transform, 0, 300, 900, 60, "");
		menu.play = Wiring.Button("play", root.transform, 0, 60, 320, 80, "play");
		menu.showprofiles = Wiring.Button("showprofiles", root.transform, 0, -40, 320, 60, "profiles");
		menu.quit = Wiring.Button("quit", root.transform, 0, -130, 320, 60, "quit_header");
		menu.profiles = BuildProfiles(root.transform);
		menu.newProfile = BuildNewProfile(root.transform);
		menu.messageBox = BuildMessageBox(root.transform);
		Wiring.Wire(menu);
	}

	// A window over the screen with its script: a shade that keeps taps from what lies below, and the frame with the
	// CanvasGroup the script fades.
	static T Window<T>(string name, Transform parent, float w, float h, out RectTransform frame) where T : Component
	{
		GameObject go = Wiring.Ui(name, parent, 0, 0, Screen.width, Screen.height);
		go.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
		frame = (RectTransform)Wiring.Image("frame", go.transform, 0, 0, w, h).transform;
		frame.gameObject.AddComponent<CanvasGroup>();
		return go.AddComponent<T>();
	}

	static Profiles BuildProfiles(Transform parent)
	{
		Profiles profiles = Window<Profiles>("profiles", parent, 700, 760, out RectTransform f);
		profiles.frame = f;
		Wiring.Text("title", f, 0, 250, 500, 60, "profiles").gameObject.AddComponent<LocalizedString>();
		profiles.slots = new Button[5];
		for (int i = 0; i < 5; i++)
		{
			profiles.slots[i] = Wiring.Button("slot" + i, f, 0, 160 - i * 75, 500, 70);
			Wiring.Text("name", profiles.slots[i].transform, 0, 0, 500, 70, "");
		}
		profiles.create = Wiring.Button("create", f, -200, -250, 160, 70, "+");
		profiles.remove = Wiring.Button("remove", f, 0, -250, 160, 70, "-");
		profiles.ok = Wiring.Button("ok", f, 200, -250, 160, 70, "ok");
		profiles.close = Wiring.Button("close", f, 300, 300, 60, 60);
		Wiring.Wire(profiles);
		return profiles;
	}

	static NewProfile BuildNewProfile(Transform parent)
	{
		NewProfile newProfile = Window<NewProfile>("newProfile", parent, 600, 360, out RectTransform f);
		newProfile.frame = f;
		Wiring.Text("title", f, 0, 120, 500, 60, "profiles").gameObject.AddComponent<LocalizedString>();
		newProfile.input = Wiring.Image("input", f, 0, 30, 440, 70).gameObject.AddComponent<InputField>();
		newProfile.ok = Wiring.Button("ok", f, -120, -100, 200, 70, "ok");
		newProfile.okCenter = Wiring.Button("okCenter", f, 0, -100, 200, 70);
		newProfile.okButtonText = Wiring.Text("Text", newProfile.okCenter.transform, 0, 0, 200, 70, "");
		newProfile.close = Wiring.Button("close", f, 120, -100, 200, 70, "cancel");
		Wiring.Wire(newProfile);
		return newProfile;
	}

	// Also for other scenes that need a message box (e.g. the boot scene's GameField and Loading).
	public static MessageBox BuildMessageBox(Transform parent)
	{
		MessageBox box = Window<MessageBox>("messageBox", parent, 320, 180, out RectTransform f);
		box.frame = f;
		box.title = Wiring.Text("title", f, 0, 140, 300, 30, "");
		box.text = Wiring.Text("text", f, 0, 30, 300, 70, "");
		box.ok = Wiring.Button("ok", f, -150, -120, 110, 40, "ok");
		box.cancel = Wiring.Button("cancel", f, 150, -120, 110, 40, "cancel");
		box.okCenter = Wiring.Button("okCenter", f, 0, -120, 110, 40, "ok");
		box.close = Wiring.Button("close", f, 290, 150, 20, 20);
		Wiring.Wire(box);
		return box;
	}
}
