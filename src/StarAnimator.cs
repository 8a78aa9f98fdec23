/*
 * Grows a UI image from nothing to full size and opacity over its first second, then keeps it
 * wobbling by up to 10% on each axis.
 */
using UnityEngine;

public class StarAnimator : MonoBehaviour
{
    float t = 0f;
    void Start()
    {
        
    }

    void Update()
    {
        t += Time.deltaTime;
        float x = t;
        if (x > 1f)
            x = 1f;
        transform.localScale = new Vector2(((Mathf.Sin(t * 4f) * 0.1f + 1f) * x), (Mathf.Cos(t * 5f) * 0.1f + 1f) * x);
        GetComponent<UnityEngine.UI.Image>().color = new Color(1f, 1f, 1f, x);
    }
}
