/*
 * Shows the level window in one of two modes: a plain progress view, or a level-up screen that
 * grants rewards. It also hosts a hidden panel of developer tools. Start wires every button, hides
 * the slot template and deactivates the window. Show reads the board-prefixed level and experience
 * from Backend, fills the bar and labels, rebuilds the reward icons and binds the claim button.
 * Update animates the window open and closed through t and closeWindow, and deactivates the object
 * once t drops below zero.
 */
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class NewLevel : MonoBehaviour
{
	public NewLevelSlot slot;
	public RectTransform frame;
	public Transform container;
	public Button close;
	public Button back;
	public GameObject lvlObj;
	public Text lvl;
	public Text lvlExp;
	public Image lvlFill;
	public GameObject newLvlIcon;
	public Text newLvl;
	public Text title;
	public Button getReward;
	public Button showDebug;
	public Button showInt;
	public Button showReward;
	public Button showBanner;
	public Button showMaxDebugger;
	public Button addGemsStars;
	public Button activateEvents;
	public Button verboseLogs;
	public Button levels;
	public Button disableDeveloperMode;
	public Button addItem;
	public InputField gems;
	public InputField stars;
	public InputField exp;
	public InputField item;
	public GameObject debugWindow;

	private CanvasGroup cg;
	private float t;
	private bool closeWindow;
	/// <summary>
	/// Counts taps on showDebug; every fifth tap toggles the debug window and resets the count to
	/// zero.
	/// </summary>
	private int clickCount;

	void Start()
	{
		// The tap target is hidden when developer mode is disabled, and the listener checks the
		// flag again before toggling.
		showDebug.gameObject.SetActive(!Backend.DisableDeveloperMode);
		debugWindow.SetActive(false);
		showDebug.onClick.AddListener(() =>
		{
			clickCount++;
			if(clickCount>=5 && !Backend.DisableDeveloperMode)
			{
				debugWindow.SetActive(!debugWindow.activeSelf);
				clickCount =0;
				Backend.SetInt("DeveloperMode",1);
			}
		});
		
		levels.onClick.AddListener(() =>
		{
			// Opens the next-location window only while the stored index is below the last index;
			// with 3 locations, only for Location 0 or 1.
			if(Backend.GetInt("Location",0) < GameField.instance.locations.Length-1)	
				GameField.instance.newcafeWindow.Show(GameField.instance);
		});
		addItem.onClick.AddListener(()=>
		{
			// The item field works as a command line. A tile name adds that item; otherwise the
			// keywords reset, starterpack and push are checked in order, and any other text
			// containing a colon is written to Backend as key:value. Tile lookup runs first, so a
			// tile with a keyword's name wins.
			if(GameField.instance.FindTile(item.text)!=null)
				GameField.instance.AddItem(item.text);
			else if(item.text == "reset")
				GameField.instance.ResetCustomers();
			else if(item.text=="starterpack")
			{
				StarterKits.ResetStarterpacks();
			}
			else if(item.text=="push")
			{
				EventButton.sendNotificationASAP = true;
				ScriptParser.instance.SendNotifications(true);
				GameField.instance.SendNotifications(true);
			}else if(item.text.Contains(":"))
			{
				// Empty parts are dropped, so "key:" yields one part and is ignored; "a:b:c" sets
				// a to b and discards c.
				var s = item.text.Split(new[] { ":" },System.StringSplitOptions.RemoveEmptyEntries);
				if(s.Length>=2)
				{
					Debug.Log("Setting "+s[0]+" to "+s[1]);
					Backend.SetString(s[0],s[1]);
				}
			}
		});
		activateEvents.onClick.AddListener(()=>{
			// Each press bumps a counter. Even counts store a start three days in the past and odd
			// counts store the current time, so presses alternate between the two.
			var i = Backend.GetInt("EventActiveStartId",0)+1;
			Backend.SetInt("EventActiveStartId",i);
			if(i % 2 == 0)
				Backend.SetString("EventActiveStart",Backend.currentTime.AddDays(-3).ToBinary().ToString());
			else
				Backend.SetString("EventActiveStart",Backend.currentTime.ToBinary().ToString());
		});
		
		showInt.onClick.AddListener(()=>{
			AdManager.ShowAd("video");
		});
		showReward.onClick.AddListener(()=>{
			AdManager.ShowAd("rewardedVideo");
		});
		verboseLogs.onClick.AddListener(()=>{
			Backend.SetInt("MaxVerboseLogs",1);
		});
		showBanner.onClick.AddListener(()=>{
			Backend.DeleteKey("NoAds");
			Backend.SetInt("NAReady",1);
		});	
		if(disableDeveloperMode!=null)
		{
			disableDeveloperMode.onClick.AddListener(()=>{
				// PlayerPrefs are wiped and the app quits in the same click.
				closeWindow = true;

				PlayerPrefs.DeleteAll();
				Application.Quit();
			});
		}
		addGemsStars.onClick.AddListener(()=>{
			int gemsTo =0;
			int starsTo = 0;
			int expTo = 0;
			// TryParse leaves zero for empty or non-numeric text, so a blank field adds nothing
			// and a negative number subtracts.
			int.TryParse(gems.text,out gemsTo);
			int.TryParse(stars.text,out starsTo);
			int.TryParse(exp.text,out expTo);
			Backend.SetInt("Gems",Backend.GetInt("Gems",0)+gemsTo);
			// Coins and experience are keyed per board through boardPrefix, while gems use one
			// global key.
			Backend.SetInt(GameField.instance.boardPrefix+"Coins",Backend.GetInt(GameField.instance.boardPrefix+"Coins",0)+starsTo);
			Backend.SetInt(GameField.instance.boardPrefix+"Exp",Backend.GetInt(GameField.instance.boardPrefix+"Exp",0)+expTo);
		});
		// The slot is only a template cloned in Show; hiding it keeps the original out of the
		// reward row.
		slot.gameObject.SetActive(false);
		cg = frame.GetComponent<CanvasGroup>();
		close.onClick.AddListener(()=>{
			closeWindow = true;
			GameField.instance.Sfx("btn");
			GameField.instance.Sfx("window");
		});
		back.onClick.AddListener(()=>{
			closeWindow = true;
			GameField.instance.Sfx("btn");
			GameField.instance.Sfx("window");
		});
		gameObject.SetActive(false);
	}

	public void Show(GameField field,bool _newLvl)
	{
		if(!_newLvl)
			GameField.instance.Sfx("window");
		else
			GameField.instance.Sfx("newlvl");

		newLvlIcon.SetActive(_newLvl);
		title.gameObject.SetActive(!_newLvl);
		lvlObj.SetActive(!_newLvl);
		// The stored level is zero-based: the label shows _lvl+1 and newLvl shows the level being
		// reached, _lvl+2.
		int _lvl = Backend.GetInt(GameField.instance.boardPrefix+"Lvl",0);
		lvl.text = (_lvl+1).ToString();
		// Progress is measured within the current level: (exp - GetLvlExp(lvl)) /
		// (GetLvlExp(lvl+1) - GetLvlExp(lvl)). With thresholds 100 and 300 and exp 150, the fill
		// is 50/200 = 0.25 and the label reads "50/200".
		lvlFill.fillAmount = (float)(Backend.GetInt(GameField.instance.boardPrefix + "Exp", 0) - field.GetLvlExp(_lvl))/(float)(field.GetLvlExp(_lvl+1)-field.GetLvlExp(_lvl));
		newLvl.text = (_lvl + 2).ToString();
		lvlExp.text = (Backend.GetInt(GameField.instance.boardPrefix+"Exp", 0) - field.GetLvlExp(_lvl))+"/"+(field.GetLvlExp(_lvl+1)-field.GetLvlExp(_lvl));
		// In level-up mode the frame image, close button and back button are off, so claiming the
		// reward is the only exit. In view mode the reward button is disabled and drawn at half
		// alpha.
		frame.GetComponent<Image>().enabled = !_newLvl;
		getReward.enabled = _newLvl;
		Color c = getReward.GetComponent<Image>().color;
		getReward.GetComponent<Image>().color = new Color(c.r,c.g,c.b,_newLvl?1:0.5f);
		close.gameObject.SetActive(!_newLvl);
		back.enabled = !_newLvl;

        if (_newLvl)
        {
			// The increment happens after the labels were filled, so the display and the reward
			// lookup still use the old _lvl. The checks below read the unprefixed "Lvl" key, not
			// the one just incremented.
			Backend.SetInt(GameField.instance.boardPrefix+"Lvl", Backend.GetInt(GameField.instance.boardPrefix + "Lvl", 0) + 1);
			if (Backend.GetInt("Lvl", 0) >= 2)
				Backend.instance.InitNotifications();
            if(string.IsNullOrEmpty(field.boardConfig))
			    GameEvents.Event("level", Backend.GetInt("Lvl",0).ToString());
		}
        closeWindow = false;
        t = 0;  
        gameObject.SetActive(true);  
		cg.alpha =0;
        // Clears the slots left over from a previous Show before new ones are cloned.
        foreach (Transform child in container)
        {
	        Destroy(child.gameObject);
        }
        // Dropping old listeners keeps a repeated Show from stacking several claim handlers on one
        // button.
        getReward.onClick.RemoveAllListeners();
        // The reward is a semicolon-separated list of item names. Only names that resolve to a
        // tile get an icon, but every entry is passed to AddItem on claim.
        string[] currentReward = field.GetNextReward(_lvl+1).Split(new[] { ";" },System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < currentReward.Length; i++)
        {
	        if (field.FindTile(currentReward[i])!=null)
	        {
		        NewLevelSlot newSlot = Instantiate(slot);
		        newSlot.gameObject.SetActive(true);
		        newSlot.transform.SetParent(container);
		        newSlot.transform.localScale = Vector3.one;
		        newSlot.icon.sprite = field.FindTile(currentReward[i]).GetComponent<Image>().sprite;
		        newSlot.icon.SetNativeSize();
	        }
        }
        getReward.onClick.AddListener(()=>{
	        // The closeWindow guard makes the claim one-shot: a second press during the closing
	        // animation returns early.
	        if (closeWindow) return;
            foreach (string _item in currentReward)
            {
                field.AddItem(_item);
            }
            closeWindow = true;	
            GameField.instance.Sfx("btn");
            GameField.instance.Sfx("window");
            // Starter kits are flagged ready once the unprefixed level reaches the remote
            // StartKitLvl value, which defaults to 3.
            if (Backend.GetInt("Lvl", 0) >= Backend.RemoteGetInt("StartKitLvl", 3))
				Backend.SetInt("SKReady", 1);
            GameField.instance.UpdateCustomers();
            GameField.instance.SetUpdateOrders();
            GameField.instance.Play();
        });
	}

	void Update()
	{
		// Escape closes the window only when back is enabled, so it does nothing on a level-up
		// screen.
		if (back.enabled && Input.GetKeyDown(KeyCode.Escape))
		{
			closeWindow = true;
			GameField.instance.Sfx("window");
		}
		// Scale is 1.5*easeInOutBack(t)+1.1 and alpha is 2t, so alpha reaches 1 once t passes 0.5.
		frame.transform.localScale = Vector3.one*(1.5f*GameField.easeInOutBack(t)+1.1f);
		cg.alpha = t*2f;
		
		if(closeWindow)
		{
			// Both phases run at twice real time: opening caps t at 0.9, and from there closing
			// falls below zero in about 0.45 s. The window then deactivates and t resets, so the
			// next Show starts from zero.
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
