/*
 * Opens and closes a popup with an animated scale and fade: Show resets the animation and
 * activates the object, Close only sets a flag, and Update moves t between 0 and 0.9 at 2 per
 * second.
 */
using UnityEngine;

public class PopupWindow : MonoBehaviour
{
    public RectTransform frame;
    public CanvasGroup cg;
    private float t;
    private bool closeWindow;

    void Start(){
        gameObject.SetActive(false);
    }

    public void Close() {
        closeWindow = true;
    }

    public void Show() {
        closeWindow = false;
        t = 0;
        gameObject.SetActive(true);
        cg.alpha = 0;
    }

    /// <summary>
    /// When closing, the object is deactivated as soon as t goes below 0, and it returns right
    /// away.
    /// </summary>
    void Update() {
        frame.transform.localScale = Vector3.one * (1.5f * GameField.easeInOutBack(t) + 1.1f) * 0.3f;
        cg.alpha = t * 2;
        if (closeWindow) {
            t -= Time.deltaTime * 2.0f;
            if (t < 0) {
                gameObject.SetActive(false);
                t = 0;
                return;
            }
        } else {
            t += Time.deltaTime * 2.0f;
            if (t > 0.9f) {
                t = 0.9f;
            }
        }
    }
}
