/*
 * Spins and drops a piece such as the broken padlock clone, fading it out and destroying it after
 * at most 2 s.
 */
using UnityEngine;

public class FallingObject : MonoBehaviour
{
    private float spinDirection;
    private CanvasGroup cg;

    void Start()
    {
        // The integer Range yields 0 to 99, and values 51 to 99 choose -1.
        spinDirection = Random.Range(0, 100) > 50 ? -1 : 1;
        cg = GetComponent<CanvasGroup>();
        Destroy(gameObject, 2f);
    }
    
    void Update()
    {
        transform.localEulerAngles += Vector3.forward * spinDirection * Time.deltaTime * 180;
        transform.localPosition += Vector3.down * Time.deltaTime * 100;
        if (cg != null)
        {
            cg.alpha -= Time.deltaTime;
            if (cg.alpha <= 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
