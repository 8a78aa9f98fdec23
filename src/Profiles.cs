/*
 * Profile picker window over five PlayerPrefs slots. Slot i exists when the key "i_Name" is
 * present, "i_Hash" holds its number, and "ActiveProfile" holds the selected index. Picking a slot
 * stores the index and sets Backend.Profile to the hash followed by "_". The window fades and
 * scales in and out by moving t between 0 and 0.9 at two units per second. When t drops below zero
 * while closing, the window deactivates.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Profiles : MonoBehaviour {

	public RectTransform frame;
	public Button close;
	public Button ok;
	public Button remove;
	public Button create;
	public Button[] slots;
	private CanvasGroup cg;

	float t;
	bool closeWindow = false;

	public static void DeleteActiveProfile() {
		// Only the name key is removed. That key alone decides whether a slot counts as existing.
		PlayerPrefs.DeleteKey(PlayerPrefs.GetInt("ActiveProfile").ToString() + "_Name");
		// Falls back to the lowest-numbered slot that remains. If no slot remains, ActiveProfile
		// is deleted.
		for (int i = 0; i < 5; i++) {
			if (PlayerPrefs.HasKey(i.ToString() + "_Name")) {
				PlayerPrefs.SetInt("ActiveProfile", i);
				int pid = PlayerPrefs.GetInt("ActiveProfile");
				pid = PlayerPrefs.GetInt(pid.ToString() + "_Hash");
				Backend.Profile = pid.ToString() + "_";
				return;
			}
		}
		PlayerPrefs.DeleteKey("ActiveProfile");
	}

	void Close() {
		closeWindow = true;
		GameField.instance.Sfx("btn", 1f);
		GameField.instance.Sfx("window", 1f);
	}

	// Use this for initialization
	void Start () {
		// Listeners are wired here before the object deactivates itself, so Show only has to
		// reactivate it.
		cg = frame.GetComponent<CanvasGroup>();
		close.onClick.AddListener(() => {Close();});
		close.gameObject.SetActive(false);
		
		gameObject.SetActive(false);
		
		create.onClick.AddListener(() => {
			Menu.instance.newProfile.Show(Menu.instance.messageBox,  () => {}, () => {});
			Close();
		});

		remove.onClick.AddListener(() => {
			Menu.instance.messageBox.Show("profiles", "profileremove", () => {

				DeleteActiveProfile();

				Close();
				// Once the last profile is gone, the user is sent to create a new one. Its confirm
				// callback makes slot 0 active.
				if (!PlayerPrefs.HasKey("ActiveProfile")) {
					Menu.instance.newProfile.Show(Menu.instance.messageBox,  () => { 
						PlayerPrefs.SetInt("ActiveProfile", 0);
						int pid = PlayerPrefs.GetInt("ActiveProfile");
						pid = PlayerPrefs.GetInt(pid.ToString() + "_Hash");
						Backend.Profile = pid.ToString() + "_";}, null);					
				}

			}, true);

			Close();
		});

		close.onClick.AddListener(() => {
			Close();
		});

		ok.onClick.AddListener(() => {
			Close();
		});
	}

	void SelectCurrentProfile() {
		foreach (Button b in slots) {
			b.GetComponent<Image>().enabled = false;
		}
		// The slots array needs an entry for every stored index from 0 to 4. If ActiveProfile is
		// missing, GetInt returns 0, which selects the first slot.
		slots[PlayerPrefs.GetInt("ActiveProfile")].GetComponent<Image>().enabled = true;
	}

	public void Show() {
		GameField.instance.Sfx("window", 1f);
		closeWindow = false;
		t = 0;
		gameObject.SetActive(true);

		cg.alpha = 0;

		for (int i = 0; i < 5; i++) {
			if (PlayerPrefs.HasKey(i.ToString() + "_Name")) {
				// A per-iteration copy, because the lambda would otherwise capture the shared loop
				// variable and see its final value of 5.
				int id = i;
				// Clearing first stops repeated Show calls from stacking listeners on the same
				// slot.
				slots[i].onClick.RemoveAllListeners();
				slots[i].onClick.AddListener(() => {
					PlayerPrefs.SetInt("ActiveProfile", id);
					int pid = PlayerPrefs.GetInt("ActiveProfile");
					pid = PlayerPrefs.GetInt(pid.ToString() + "_Hash");
					Backend.Profile = pid.ToString() + "_";

					SelectCurrentProfile();
				});
				slots[i].gameObject.SetActive(true);
				slots[i].transform.Find("name").GetComponent<Text>().text = PlayerPrefs.GetString(i.ToString() + "_Name");
			} else {
				slots[i].gameObject.SetActive(false);
			}
		}

		SelectCurrentProfile();

		gameObject.SetActive(true);
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Close();
		}
		// Scale adds 1.1 to 1.5 times the eased t and multiplies the sum by 0.3. Alpha reaches 1
		// by t = 0.5.
		frame.transform.localScale = Vector3.one * (GameField.easeInOutBack(t) * 1.5f + 1.1f) * 0.3f;
		cg.alpha = t * 2;

		if (closeWindow) {
			t -= Time.deltaTime * 2;

			if (t < 0) {
				gameObject.SetActive(false);
				t = 0;
			}
		}
		else {
			t += Time.deltaTime * 2;
			if (t > 0.9f) {
				t = 0.9f;
			}
		}
	}
}
