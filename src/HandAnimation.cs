/*
 * Loops a hint hand: it fades in at three alpha per second, slides over one second from a point
 * offset right and down by distance back to its start, fades out, then snaps back and repeats.
 */
using UnityEngine;

public class HandAnimation : MonoBehaviour
{
    public float distance = 30;
    Vector3 startPos;
    Vector3 restPos;
    float t;
    CanvasGroup handcg;

    void Awake()
    {
        handcg = GetComponent<CanvasGroup>();
        handcg.alpha = 0;
        startPos = transform.localPosition + Vector3.right * distance + Vector3.down * distance;
        restPos = transform.localPosition;
    }

    void Update()
    {
        if (t == 0)
        {
            handcg.alpha += Time.deltaTime * 3;
        }

        if (handcg.alpha >= 1)
        {
            t += Time.deltaTime * 1;
        }

        if (t >= 1)
        {
            handcg.alpha -= Time.deltaTime * 3;
            if (handcg.alpha <= 0)
            {
                t = 0;
            }
        }

        transform.localPosition = (restPos - startPos) * t + startPos;
    }
}
