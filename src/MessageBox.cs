/*
 * Modal dialog: Show localizes the title and text, rebinds the buttons and starts a fade-in from t
 * = 0. Update moves t up to 0.9 while open, or down at the same rate once closeWindow is set by a
 * button or Escape, and deactivates the object when t drops below 0. Start caches the CanvasGroup
 * and hides the box, so it must have run before the first Show, which uses cg.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MessageBox : MonoBehaviour
{
	public RectTransform frame;
	public Button close;
	public Button back;
	public Button ok;
	public Button cancel;
	public Button okCenter;
	public Text text;
	public Text title;

	private CanvasGroup cg;
	private float t = 0;
	private bool closeWindow = false;

	void Start()
	{
		cg = frame.GetComponent<CanvasGroup>();
		close.onClick.AddListener(Close);
		close.gameObject.SetActive(false);

		gameObject.SetActive(false);
	}

	private void Close()
	{
		closeWindow = true;
		GameField.instance.Sfx("btn", 1f);
		GameField.instance.Sfx("window", 1f);
	}

	public void Show(string _title, string _text, UnityAction _ev=null, bool showCancel=false, bool expireOffer = false, UnityAction _evCancel=null)
	{
		GameField.instance.Sfx("window", 1f);

		text.text = LocalizedString.Localize(_text);
		title.text = LocalizedString.Localize(_title);
		closeWindow = false;
		t = 0f;
		gameObject.SetActive(true);
		cg.alpha = 0;

		// RemoveAllListeners drops the runtime listeners, so callbacks from an earlier Show do not
		// pile up.
		ok.onClick.RemoveAllListeners();
		if (_ev != null)
		ok.onClick.AddListener(_ev);
		// Close is added after the caller's action, so the action runs first.
		ok.onClick.AddListener(Close);

		okCenter.onClick.RemoveAllListeners();
		if (_ev != null)
		okCenter.onClick.AddListener(_ev);
		okCenter.onClick.AddListener(Close);

		cancel.onClick.RemoveAllListeners();
		if (_evCancel != null)
		cancel.onClick.AddListener(_evCancel);
		cancel.onClick.AddListener(Close);

		// showCancel picks the two-button layout (ok plus cancel); otherwise only the centred OK
		// is shown.
		cancel.gameObject.SetActive(showCancel);
		okCenter.gameObject.SetActive(!showCancel);
		ok.gameObject.SetActive(showCancel);

		if (expireOffer)
		{
			ok.GetComponent<Image>().color = new Color(1f, 0.5f, 0.5f, 0.5f);
		}
		else
			ok.GetComponent<Image>().color = new Color(0.7f, 1, 0.7f, 1);
	}

	// Update is called once per frame
	void Update()
	{
		// Escape closes like the close button but plays only the window sound.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			closeWindow = true;
			GameField.instance.Sfx("window", 1f);
		}

		frame.transform.localScale = UnityEngine.Vector3.one * (1.5f * GameField.easeInOutBack(t) + 1.1f) * 0.8f;
		// Alpha reaches 1 at t = 0.5; t is capped at 0.9, so closing from fully open takes 0.45 s.
		cg.alpha = t * 2;

		if (closeWindow)
		{
			t -= UnityEngine.Time.deltaTime * 2;
			if (t < 0)
			{
				gameObject.SetActive(false);
				t = 0f;
			}
		}
		else
		{
			t += UnityEngine.Time.deltaTime * 2;
			if (t > 0.9f)
				t = 0.9f;
		}
	}
}
