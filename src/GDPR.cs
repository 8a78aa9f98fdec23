/*
 * Runs a consent window. Awake hides it and makes only the first instance per launch the static
 * instance. Show fades and scales it in, and agree saves the app version under "GameVersion" and
 * fades it out.
 */
using UnityEngine;
using UnityEngine.UI;

public class GDPR : MonoBehaviour {
	
	public static GDPR instance;

	static bool firstLaunch = true;

	public RectTransform frame;

	public Button agree;

	public Button terms;

	public Button policy;
	
	CanvasGroup cg;
	
	float t;
	
	bool closeWindow;

	void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Resets the statics each time the game runtime loads, so firstLaunch starts true again.
	/// </summary>
	[RuntimeInitializeOnLoadMethod]
	static void RunOnStart()
	{
		firstLaunch = true;
		instance = null;
	}

	public void Check()
	{
	}

	void Start()
	{
		agree.onClick.AddListener(Close);
		terms.onClick.AddListener(() => { } );
		policy.onClick.AddListener(() => { } );
	}
	
	void Awake()
	{
		cg = frame.GetComponent<CanvasGroup>();

		gameObject.SetActive(false);

		if(!firstLaunch)
			return;
		
		instance = this;
		firstLaunch = false;
	}
	
	void Close()
	{
		Backend.SetString("GameVersion", Application.version);

		closeWindow = true;
	}
	
	public void Show()
	{
		closeWindow = false;
		t = 0;
		gameObject.SetActive(true);
		cg.alpha = 0;
	}
	
	void Update()
	{
		// While open, t rises to 0.9 and stops there; alpha t*2 is full from t 0.5 on.
		frame.transform.localScale = Vector3.one * (1.5f * GameField.easeInOutBack(t) + 1.1f);
		
		cg.alpha = t*2;
		
		if(closeWindow)
		{
			t -= Time.deltaTime*2;
			
			if(t < 0)
			{
				gameObject.SetActive(false);
				
				t = 0;
			}
		}
		else
		{
			t += Time.deltaTime*2;
			
			if(t > 0.9f)
				t = 0.9f;
		}
	}
}
