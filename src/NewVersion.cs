/*
 * An update-required popup whose button opens the app's store page and quits. The first NewVersion
 * to wake becomes the static instance, and OnDestroy and load-time initialisation both clear it.
 * Show and Update animate the window open and closed through t and closeWindow.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewVersion : MonoBehaviour
{
	public static NewVersion instance;
	public RectTransform frame;
	public Button update;
	private CanvasGroup cg;
	private float t;
	private bool closeWindow;

	[RuntimeInitializeOnLoadMethod]
	static void RunOnStart() {
		firstLaunch = true;
		instance = null;
	}

	private void OnDestroy()
	{
		instance = null;
	}
	
	public void Check()
	{
	}

	public static void GoToStore()
	{
		Application.OpenURL("market://details?id=com.rensato.sherlock");
	}

	void Start()
	{
		update.onClick.AddListener(()=>{
			GoToStore();
			Application.Quit();
		});

	}
	private static bool firstLaunch = true;

	void Awake()
	{
		cg = frame.GetComponent<CanvasGroup>();
		gameObject.SetActive(false);
		// Later copies still cache their CanvasGroup and hide themselves, but they never become
		// the instance.
		if (!firstLaunch) return;
		instance = this;
		firstLaunch = false;
	}

	void Close()
	{
		closeWindow = true;
	}

	public void Show()
	{
		closeWindow = false;
		t = 0;  
		gameObject.SetActive(true);  
		cg.alpha =0;
	}

	void Update()
	{
		frame.transform.localScale = Vector3.one*(1.5f*GameField.easeInOutBack(t)+1.1f);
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
