/*
 * Confirmation popup with ok and cancel buttons, reached through the static instance set in Start.
 * Show rebinds both buttons each time it is called. Update animates the popup like the profile
 * window but without the 0.3 scale factor.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;

public class RateApp : MonoBehaviour {

	public static RateApp instance;
	public RectTransform frame;
	public Button ok;
	public Button cancel;

	CanvasGroup cg;
	float t;
	bool closeWindow = false;
	
	void Start () {
		instance = this;
		cg = frame.GetComponent<CanvasGroup>();
		gameObject.SetActive(false);
	}

	void Close() {
		closeWindow = true;
		GameField.instance.Sfx("btn", 1f);
		GameField.instance.Sfx("window", 1f);
	}

	public void Show(UnityAction _ev = null) {
		GameField.instance.Sfx("window", 1f);
		closeWindow = false;
		t = 0;
		gameObject.SetActive(true);

		cg.alpha = 0;

		// The listeners run in the order they were added, so the caller's event fires before Close
		// starts the fade-out.
		ok.onClick.RemoveAllListeners();
		if (_ev != null) {
			ok.onClick.AddListener(_ev);
		}
		ok.onClick.AddListener(() => {Close();});
		cancel.onClick.RemoveAllListeners();
		cancel.onClick.AddListener(() => {Close();});
	}
	
	void Update () {
		// t runs between 0 and 0.9, so alpha t * 2 is full from t = 0.5 onward.
		frame.transform.localScale = Vector3.one * (GameField.easeInOutBack(t) * 1.5f + 1.1f);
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
