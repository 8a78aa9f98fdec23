/*
 * Creates a named local profile and makes it the active one through PlayerPrefs. On Start, a
 * stored ActiveProfile index is mapped to its random hash, and Backend.Profile becomes that hash
 * plus an underscore; if there is no stored index, the window opens instead. Ok strips spaces from
 * the name and rejects it when all five slots are used or the name already exists. Otherwise it
 * writes the name, the active index and the hash before closing.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewProfile : MonoBehaviour {
	public Button close;
	public Button ok;
	public Button okCenter;
	public Text okButtonText;
	public InputField input;
	
	private CanvasGroup cg;
	public RectTransform frame;
	private float t;
	private bool closeWindow;

	/// <summary>
	/// okEvent is set per Show and added to both ok buttons after the Ok handler, so it runs after
	/// Ok on each press.
	/// </summary>
	private UnityEngine.Events.UnityAction okEvent;
	private UnityEngine.Events.UnityAction cancelEvent;

	void Close()
	{
		closeWindow = true;
		GameField.instance.Sfx("btn");
		GameField.instance.Sfx("window");
	}

	void Start () {
		cg = frame.GetComponent<CanvasGroup>();
		close.onClick.AddListener(Close);
		close.gameObject.SetActive(false);
		gameObject.SetActive(false);

		if (PlayerPrefs.HasKey("ActiveProfile"))
		{
			gameObject.SetActive(false);
			int profile = PlayerPrefs.GetInt("ActiveProfile");
			profile = PlayerPrefs.GetInt(profile + "_Hash");
			Backend.Profile = profile + "_";
		}
		else
		{
			// This action runs after Ok on every press, so ActiveProfile becomes 0 even when Ok
			// rejected the name.
			Show(Menu.instance.messageBox,()=>{
				PlayerPrefs.SetInt("ActiveProfile",0);
			},null);
		}
		input.text = LocalizedString.Localize("playername");
		input.ActivateInputField();
	}

	int FindFreeProfile()
	{
		// Slots are indices 0 to 4, keyed "i_Name"; the first missing key is free, and -1 means
		// all five are taken.
		for (int i = 0; i < 5; i++)
		{
			if(!PlayerPrefs.HasKey(i+"_Name"))
				return i;
		}

		return -1;
	}

	bool ProfileExist(string profile)
	{
		for (int i = 0; i < 5; i++)
		{
			// Both names are lower-cased before comparing, so "Bob" and "bob" count as the same
			// profile.
			if(PlayerPrefs.HasKey(i+"_Name") && PlayerPrefs.GetString(i+"_Name").ToLower()==profile.ToLower())
				return true;
		}

		return false;
	}
	
	public void Show(MessageBox messageBox, UnityEngine.Events.UnityAction _okEvent, UnityEngine.Events.UnityAction _cancelEvent)
	{
		Debug.Log("Show");
		GameField.instance.Sfx("window");
		closeWindow = false;
		t = 0;  
		gameObject.SetActive(true);  
		cg.alpha =0;
		input.text = LocalizedString.Localize("playername");
		
		okEvent = _okEvent;
		cancelEvent = _cancelEvent;
		okButtonText.text = LocalizedString.Localize(cancelEvent==null?"ok":"ok");
		// With a cancel action, the close button and side ok button appear. Without one, only
		// okCenter is shown, and Escape in Update is the other way to close.
		close.gameObject.SetActive(cancelEvent!=null);
		ok.gameObject.SetActive(cancelEvent!=null);
		okCenter.gameObject.SetActive(cancelEvent==null);

		gameObject.SetActive(true);
		// Listeners are reset on each Show so that repeated calls do not add duplicate handlers.
		close.onClick.RemoveAllListeners();
		close.onClick.AddListener(()=>{
			Close();
		});
		ok.onClick.RemoveAllListeners();
		ok.onClick.AddListener(()=>{
			Ok(messageBox);
		});
		ok.onClick.AddListener(okEvent);
		
		okCenter.onClick.RemoveAllListeners();
		okCenter.onClick.AddListener(()=>{
			Ok(messageBox);
		});
		okCenter.onClick.AddListener(okEvent);
	}
	

	public void Ok(MessageBox messageBox)
	{
		// Removing all spaces makes a name of only spaces empty; the field then stays focused
		// instead of the window closing.
		string playerName = input.text.Replace(" ","");
		if (playerName.Length > 0)
		{
			int profile = FindFreeProfile();
			if (profile == -1)
				messageBox.Show("profiles", "nomore5profiles");
			else if (ProfileExist(playerName))
				messageBox.Show("profiles", "profileexist");
			else
			{
				PlayerPrefs.SetString(profile + "_Name", playerName);
				PlayerPrefs.SetInt("ActiveProfile", profile);
				// The hash is a random value from 1 to 9999, since the int Range excludes its
				// maximum.
				PlayerPrefs.SetInt(profile+"_Hash", Random.Range(1,10000));
				profile = PlayerPrefs.GetInt("ActiveProfile");

				profile = PlayerPrefs.GetInt(profile + "_Hash");
				Backend.Profile = profile + "_";
			}
			// Close runs after either rejection message as well as after success.
			Close();
			return;
		}
		input.ActivateInputField();
	}
	
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			closeWindow = true;
			GameField.instance.Sfx("window");
		}
		
		// Uses the same open curve as the other windows, scaled by 0.4.
		frame.transform.localScale = Vector3.one*(1.5f*GameField.easeInOutBack(t)+1.1f)*0.4f;
		cg.alpha = t*2f;
		
		if(closeWindow)
		{
			t-=Time.deltaTime*2f;
			if(t<0)
			{
				gameObject.SetActive(false);
				t=0;
			}
		}else{
			t+=Time.deltaTime*2f;
			t = Mathf.Min(t,0.9f);
		}
	}
}
