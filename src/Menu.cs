/*
 * Main menu that registers itself as the static instance in Awake and clears it in OnDestroy;
 * MenuActive reports whether it is set. Start wires the buttons, and each handler does nothing
 * once instance is null. Play loads the field, restarts the script parser, ends the game and
 * clears instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
	public static Menu instance;

	public Button play;
	public NewProfile newProfile;
	public Profiles profiles;
	public Button quit;
	public Button showprofiles;
	public MessageBox messageBox;
	public Text profileText;

	private int _profile = 0;

	public static bool MenuActive()
	{
		return instance != null;
	}

	void OnDestroy()
	{
		instance = null;
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		showprofiles.onClick.AddListener(() =>
		{
			if (instance == null)
				return;

			profiles.Show();
		});

		play.onClick.AddListener(() =>
		{
			if (instance == null)
				return;

				Backend.MenuActivated();
				GameField.instance.Load();
				ScriptParser.instance.Restart();
				GameField.EndGame();
				// Clearing instance makes MenuActive false and silences all three handlers, even
				// though the object still exists.
				instance = null;
		});

		quit.onClick.AddListener(() =>
		{
			if (instance == null)
				return;

			messageBox.Show("quit_header", "quit", ()=> {
				Application.Quit();
			}, true);
		});
	}

	void Update()
	{
		// The name is read under "<id>_Name"; e.g. ActiveProfile 2 reads "2_Name". The text is
		// empty when no profile is active.
		profileText.text = PlayerPrefs.HasKey("ActiveProfile") ? (LocalizedString.Localize("welcome") + " " + PlayerPrefs.GetString(PlayerPrefs.GetInt("ActiveProfile") + "_Name")) : "";
	}
}
