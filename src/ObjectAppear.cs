/*
 * Fades a UI object in from fully transparent after an optional delay while nudging its parent
 * sideways, then removes this component once the object is opaque.
 */
using UnityEngine;

public class ObjectAppear : MonoBehaviour
{
    private CanvasGroup cg;
    public float delay = 0f;
    void Awake()
    {
        cg = GetComponent<CanvasGroup>();
        if (cg == null)
        {
            cg = gameObject.AddComponent<CanvasGroup>();
        }
        cg.alpha = 0f;
    }


    
    void Update()
    {
        // Moves the parent left at 200 units per second while the object is right of 20% of screen
        // width, and right while it is left of 80%; in the band between, both run and cancel out.
        if (RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position).x > Camera.main.pixelWidth * 0.2f)
        {
            transform.parent.transform.localPosition += Vector3.left * Time.deltaTime * 200f;

        }
        if (RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position).x < Camera.main.pixelWidth * 0.8f)
        {
            transform.parent.transform.localPosition -= Vector3.left * Time.deltaTime * 200f;

        }

        delay -= Time.deltaTime;
        if (delay > 0f)
        {
            return;
        }

        cg.alpha += Time.deltaTime;
        if (cg.alpha >= 1f)
        {
            // Only this component is destroyed, so the object stays fully visible.
            Destroy(this);
        }

    }
}
