/*
 * Level-failed window. Show plays a sound, fades and scales the window in, and picks a reason
 * message. Its buttons fade the screen through Fader, then reload the level or open the map.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loose : MonoBehaviour
{
    public static Loose instance;
    public GameObject wnd;
    public Button retry;
    public Button tomap;
    public Text text;
    public Button blocker;

    private CanvasGroup cg;

    void Start()
    {
        if (blocker != null)
        {
            blocker.onClick.AddListener(() => { StartCoroutine(Animate(false, 1)); });
        }
        instance = this;
        cg = wnd.GetComponent<CanvasGroup>();
        retry.onClick.AddListener(() =>
        {
            StartCoroutine(Animate(false, 1));
        });
        tomap.onClick.AddListener(() =>
        {
            StartCoroutine(Animate(false, 2));
        });
        // Hidden after the buttons are wired. Show needs cg, which is set here, so Start must have
        // run before Show is called.
        gameObject.SetActive(false);
    }

    public void Show(int stars, int leftScarabs)
    {
        AudioManager.Sfx("fail");
        cg.alpha = 0f;
        gameObject.SetActive(true);
        StartCoroutine(Animate(true));
        // Checked in order: scarabs left with no stars gives reason1, scarabs left alone gives
        // reason2, and no stars alone gives reason3. Otherwise the text is left unchanged.
        if (leftScarabs > 0 && stars == 0)
        {
            text.text = LocalizedString.Localize("reason1");
            return;
        }
        if (leftScarabs > 0)
        {
            text.text = LocalizedString.Localize("reason2");
            return;
        }

        if (stars == 0)
        {
            text.text = LocalizedString.Localize("reason3");
        }
    }

    IEnumerator Animate(bool show, int btn = 0)
    {
        if (btn == 1)
        {
            Fader.fader.FadeOut(() =>
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
                gameObject.SetActive(show);
            });
        }
        if (btn == 2)
        {
            Fader.fader.FadeOut(() =>
            {
                Backend.instance.LoadScene("map", 90);
            });
        }
        // Compensates for screen shape relative to 4:3. On a 16:9 screen, scale is 1.333 / 1.778 =
        // 0.75.
        var aspect = (float) Camera.main.pixelWidth / (float) Camera.main.pixelHeight;
        float trueAspect = 4f / 3f;
        var scale = trueAspect / aspect;
        while (true)
        {
            cg.alpha += Time.deltaTime * (show ? 3 : -3);
            // The window grows from 1 to 1.5 times that scale while alpha rises, which takes about
            // a third of a second.
            wnd.transform.localScale = Vector3.one * (cg.alpha * 0.5f + 1) * scale;
            // Exact equality works because CanvasGroup keeps alpha within 0 to 1.
            if (cg.alpha == 0 || cg.alpha == 1)
                break; 
            yield return new WaitForFixedUpdate();
        }
        gameObject.SetActive(show);
    }
}
