/*
 * A remove-ads offer with a 48-hour countdown stored in NAEnd. Show opens only when CanShow
 * passes, logs the first offer_show event and sets the end time once. Update formats the time
 * left. After expiry it flashes the timer and marks the offer as final, so closing then asks for
 * confirmation and sets NAFinish, which hides the offer from then on.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoAds : MonoBehaviour {
	public Button close;
	public GameObject restore;
	public RectTransform frame;
	public Text timer;
	
	private CanvasGroup cg;
	/// <summary>
	/// Set once the countdown ends; closing then goes through the expiry message box.
	/// </summary>
	private bool finalOffer;
	private float t;
	private bool closeWindow;
	[HideInInspector] public string placement;
	void Start()
	{
		if (restore != null)
		{
			restore.gameObject.SetActive(false);
		}
		if (frame != null)
        {
            cg = frame.GetComponent<CanvasGroup>();
        }

		if (close != null)
		{
			close.onClick.AddListener(()=>{
				if (finalOffer)
				{
					GameField.instance.messageBox.Show("removeads", "offerexpire", () =>
					{
						Backend.SetInt("NAFinish",1);
						closeWindow = true;
						GameField.instance.Sfx("window");
						GameField.instance.Sfx("btn");
						Close();

					},true,true);
				}
				else
				{
					closeWindow = true;
					GameField.instance.Sfx("window");
					GameField.instance.Sfx("btn");
				}
			});
		}

		// Only an instance that has a close button hides itself at start.
		if(close!=null)
			gameObject.SetActive(false);
	}

	public void Close()
	{
		if (GameField.instance.removeAds.gameObject.activeSelf)
		{
			// Hides the entry button when the offer can no longer be shown, but only while that
			// button is visible.
			GameField.instance.removeAds.gameObject.SetActive(CanShow());
		}
		closeWindow = true;
	}

	public bool CanShow()
	{
		if (Backend.GetInt("NoAds", 0) == 1) return false;
		if (Backend.GetInt("NAFinish", 0) == 1) return false;
		return (Backend.GetInt("NAReady", 0) == 1);
	}

	public void SendEvent(bool buy)
	{
		if (!buy)
		{
			// Show events are sent only once, guarded by the NoAdsShow key; purchase events are
			// sent every time.
			if (Backend.HasKey("NoAdsShow")) return;
			Backend.SetInt("NoAdsShow",1);
		}
		GameEvents.Event(!buy?"offer_show":"offer_purch","Remove ads","com.rensato.sherlocknoads1","Remove ads");
	}
	public void Show(string _placement)
	{
		if (!CanShow())
		{
			gameObject.SetActive(false);
			return;
		}

		placement = _placement;
		SendEvent(false);
		closeWindow = false;
		t = 0;  
		gameObject.SetActive(true);
		if (cg != null)
		{
			cg.alpha = 0;
		}

		GameField.instance.Sfx("window");
		Backend.SetInt("NAReady", 1);
		// The end time is written only once, so reopening the offer does not extend the 48-hour
		// window.
		if (!Backend.HasKey("NAEnd")) Backend.SetString("NAEnd", Backend.currentTime.AddHours(48).ToBinary().ToString());
	}

	void Update()
	{
		System.DateTime end = System.DateTime.FromBinary(System.Int64.Parse(Backend.GetString("NAEnd", "")));
		System.TimeSpan dif = end - Backend.currentTime;
		// Once the end time passes, dif is clamped to zero and the timer flips between white and
		// red each half second.
		if (System.DateTime.Compare(end, Backend.currentTime) <= 0)
		{
			dif = System.TimeSpan.Zero;
			finalOffer = true;
			timer.color = (int) (Time.time*2)%2==0?Color.white:Color.red;
		}

		// Under a minute only seconds are shown, under a day hours and minutes, and otherwise days
		// and hours. For 30 h 5 min, that gives "1", dshort, " 06", hshort.
		if (dif.TotalMinutes < 1)
		{
			timer.text = dif.Seconds.ToString("D2")+LocalizedString.Localize("sshort");
		} else if (dif.TotalHours < 24)
		{
			timer.text = dif.Hours+LocalizedString.Localize("hshort")+" "+dif.Minutes.ToString("D2")+ LocalizedString.Localize("mshort");
		}
		else
		{
			timer.text = dif.Days+LocalizedString.Localize("dshort")+" "+dif.Hours.ToString("D2") + LocalizedString.Localize("hshort");
		}

		if (frame != null)
		{
			// Uses a 1.3 offset and halves the scale, unlike the other windows.
			frame.transform.localScale = Vector3.one * (1.5f * GameField.easeInOutBack(t) + 1.3f)*0.5f;
			cg.alpha = t * 2f;
		}
		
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
