/*
 * Full-screen fade overlay reached through the static fader field. By default it fades to clear
 * every frame. FadeOut reverses this: it blocks input and calls the given action once the overlay
 * is fully opaque.
 */
using UnityEngine;
using UnityEngine.Events;

public class Fader : MonoBehaviour
{
    public static Fader fader;
    public bool fadein;
    public CanvasGroup cg;
    private UnityAction action;

    void Awake()
    {
        fader = this;
    }

    public void FadeOut(UnityAction onFaded = null)
    {
        fadein = true;
        action = onFaded;
    }
    
    void Start()
    {
        cg = GetComponent<CanvasGroup>();
    }

    private void Update()
    {
        var previousAlpha = cg.alpha;
        if (!fadein)
        {
            cg.alpha -= Time.deltaTime;
            if (cg.alpha <= 0)
            {
                cg.alpha = 0;
                cg.blocksRaycasts = false;
                cg.interactable = false;
                return;
            }
        }
        else
        {
            cg.blocksRaycasts = true;
            cg.interactable = true;
            cg.alpha += Time.deltaTime;
            // The previousAlpha < 1 check makes the action fire only on the frame alpha reaches 1,
            // not on every frame after.
            if (previousAlpha < 1 && cg.alpha >= 1)
            {
                cg.alpha = 1;
                if (action != null)
                    action();
            }
        }
    }
}
