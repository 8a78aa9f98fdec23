/*
 * Shows a chapter title card that fades in, shows a pulsing "tap to continue" after three seconds,
 * and fades out when the backdrop button is tapped or Escape is pressed. Show resets the timers,
 * binds the button again to Close plus the optional callback, and activates the object. Update
 * drives all fading from t. Start caches the canvas group and hides the object, so Show relies on
 * Start having already run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class LocationCaption : MonoBehaviour
{
    public static LocationCaption instance;

    public Button back;

    public Text chapterNumber;
    public Text chapterTitle;
    public Text tapToContinue;

    float time = 0;

    void Start()
    {
        instance = this;

        cg = back.GetComponent<CanvasGroup>();

        gameObject.SetActive(false);
    }

    void Close()
    {
        closeWindow = true;

        GameField.instance.Sfx("btn", 1);
        GameField.instance.Sfx("window", 1);
    }

    CanvasGroup cg;
    public void Show(string number, string title, UnityEngine.Events.UnityAction _ev = null)
    {
        GameField.instance.Sfx("chaptertitle");

        time = 0;

        tapToContinue.gameObject.SetActive(false);

        // Both strings are passed through as keys; any key that is not found shows as itself.
        chapterNumber.text = LocalizationLoader.Localize(number);
        chapterTitle.text = LocalizationLoader.Localize(title);

        back.onClick.RemoveAllListeners();
        back.onClick.AddListener(Close);
        if (_ev != null) back.onClick.AddListener(_ev);

        closeWindow = false;
        t = 0;
        gameObject.SetActive(true);

        cg.alpha = 0;
    }

    float t = 0;

    bool closeWindow = false;

    void Update()
    {
        time += Time.deltaTime;

        if (time > 3.0f)
        {
            if (!tapToContinue.gameObject.activeSelf) tapToContinue.gameObject.SetActive(true);

            // The alpha follows the absolute value of the sine, so it pulses with a period of
            // about 3.14 seconds.
            tapToContinue.color = new Color(1, 1, 1, Mathf.Abs(Mathf.Sin(time - 3)));
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            back.onClick.Invoke();
        }

        // CanvasGroup alpha is clamped to 1, so the card is fully visible once t passes 0.5, about
        // 0.25 s in. On close it stays opaque for about 0.2 s before it fades.
        cg.alpha = t * 2;

        if (closeWindow)
        {
            t -= Time.deltaTime * 2;
            if (t < 0)
            {
                gameObject.SetActive(false);
                t = 0;
            }
        }
        else
        {
            t += Time.deltaTime * 2;
            if (t > 0.9f) t = 0.9f;
        }
    }
}
