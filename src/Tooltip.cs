/*
 * A single hint bubble placed beside a target object, which can pulse that target's scale and is
 * hidden by the next mouse press.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tooltip : MonoBehaviour
{
    public static Tooltip instance;
    public Text text;
    GameObject outline;

    void Start()
    {
        // Registered in Start rather than Awake, and hidden at once until Show is called.
        instance = this;
        gameObject.SetActive(false);
    }

    Vector3 defaultScale;
    float t;
    bool zoominout;
    public void Show(GameObject o, string info, float deltay, bool zoom = true)
    {
        zoominout = zoom;
        t = 0f;
        defaultScale = o.transform.localScale;
        Vector3 ownScale = transform.localScale;
        outline = o;
        gameObject.SetActive(true);
        Transform p = transform.parent;
        // Parenting to the target briefly lets the offset be given in the target's local space;
        // the bubble then returns to its own parent and scale.
        transform.SetParent(o.transform);
        transform.localPosition = Vector3.zero + Vector3.up * deltay * 1.1f;
        transform.SetParent(p);
        transform.localScale = ownScale;
        Vector3 pos = transform.localPosition;

        if (pos.x > 750f)
            pos.x = 750f;

        if (pos.x < -750f)
            pos.x = -750f;

        // If the bubble sits too high above the target, Show retries once with the offset negated,
        // placing it below. It cannot recurse again because deltay is then negative.
        if (pos.y > Camera.main.pixelHeight * 0.5f && deltay > 0)
        {
            Show(o, info, -deltay, zoom);
            return;
        }

        if (pos.y > Camera.main.pixelHeight * 0.4f)
            pos.y = Camera.main.pixelHeight * 0.4f;
        if (pos.y < -500f)
            pos.y = -500f;
        transform.localPosition = pos;
        text.text = info;
    }

    void Update()
    {
        t += Time.deltaTime;
        if (zoominout)
        {
            outline.transform.localScale = defaultScale * (1f + Mathf.Abs(Mathf.Sin(t * Mathf.PI) * 0.1f));
        }

        if (Input.GetMouseButtonDown(0))
        {
            // Restores the target scale captured in Show before hiding.
            outline.transform.localScale = defaultScale;
            gameObject.SetActive(false);
        }
    }
}
