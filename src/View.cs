/*
 * Shows and hides a GameObject, optionally animated. With animate set, t rises to 1 over one
 * second while shown and falls back while hidden, driving both the scale and a CanvasGroup added
 * in Awake. The object is deactivated only once t drops below zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class View : MonoBehaviour
{
    public bool animate;

    private Vector3 defaultScale;
    float t=0;
    bool show;
    CanvasGroup cg;

    public void SetActive(bool b)
    {
        if(b && !gameObject.activeSelf)
            gameObject.SetActive(true);
        if(b&&animate)
        {
            transform.localScale = Vector3.zero;
            t = 0;
            cg.alpha = 0;           
        }
        // When animated, hiding only sets show to false and Update deactivates the object later.
        if(!animate && !b && gameObject.activeSelf)
            gameObject.SetActive(false);

        show = b;
    }

    public void Update()
    {
        if(animate)
        {
            if(show)
            {
                t += Time.deltaTime;
                if (t > 1)
                    t = 1;
            }
            else
            {
                t -= Time.deltaTime;
                if (t < 0)
                {
                    gameObject.SetActive(false);
                    t = 0;
                }
            }
            // defaultScale is captured in Awake, so t = 1 restores the original scale.
            transform.localScale = defaultScale * GameField.easeInOutBack(t);
            if(cg)
                cg.alpha = t;
            
        }
    }

    public void Awake()
    {
        defaultScale = transform.localScale;
        if (animate)
        {
            cg = gameObject.AddComponent<CanvasGroup>();
        }
    }
}
