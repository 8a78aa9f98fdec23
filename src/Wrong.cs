using UnityEngine;


public class Wrong : MonoBehaviour
{
    CanvasGroup cg;
    float t = 0f;
    // Start is called before the first frame update
    void Start()
    {
        cg = GetComponent<CanvasGroup>();
        cg.alpha = 0;
    }

    // Update is called once per frame
    void Update()
    {
        t += Time.deltaTime * 1.5f;
        if (t >= 1)
        {
            t = 1f;
            Destroy(gameObject);
        }
        cg.alpha = Mathf.Sin(t*Mathf.PI) * 2;
        transform.localScale = new Vector2(t, t);
    }
}
