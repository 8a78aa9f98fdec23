/*
 * Popup window that fades and scales in on Show and closes through the back button, the awesome
 * button or Escape. Update moves a progress value t up to a cap of 0.9 while open and down while
 * closing. When t drops below zero, the window deactivates and the Show callback runs once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DeliveryRush : MonoBehaviour {
    public Button back;
    public RectTransform frame;
    public Button awesome;
    CanvasGroup cg;
    float t;
    bool closeWindow = false;
    GameField gf;
    UnityAction ev;

    void Start () {
        cg = frame.GetComponent<CanvasGroup>();

        awesome.onClick.AddListener(() => {
            closeWindow = true;
            GameField.instance.Sfx("btn", 1);
            GameField.instance.Sfx("window", 1);
        });
        back.onClick.AddListener(() => {
            closeWindow = true;
            GameField.instance.Sfx("btn", 1);
            GameField.instance.Sfx("window", 1);
        });
        
        // Deactivates itself after wiring the buttons, so it stays hidden until Show.
        gameObject.SetActive(false);
    }

    public void Show (GameField field, UnityAction _ev = null) {
        ev = _ev;
        gf = field;
        closeWindow = false;
        t = 0;
        gameObject.SetActive(true);
        cg.alpha = 0;
        GameField.instance.Sfx("window", 1);
    }

    void Update () {
        if (Input.GetKeyDown(KeyCode.Escape)) { 
            closeWindow = true;
            GameField.instance.Sfx("window", 1);
        }

        
        // Scale and alpha both come from t; at the 0.9 cap, t * 2 gives an alpha of 1.8.
        frame.transform.localScale = Vector3.one * (1.5f * GameField.easeInOutBack(t) + 1.1f);
        cg.alpha = t * 2;

        if (closeWindow) {
            t -= Time.deltaTime * 2;

            if (t < 0) {
                gameObject.SetActive(false);
                t = 0;

                if (ev != null) {
                    ev.Invoke();
                    ev = null;
                }
            }
        } else {
            t += Time.deltaTime * 2;
            // Opening takes 0.45 seconds to reach the cap, and closing from there takes the same.
            if (t > 0.9f) t = 0.9f;
        }
    }
}
