/*
 * Fades an Image in over 0.5 s and out over the final second of maxTime, spinning it at speed
 * degrees per second, then destroys it.
 */
using UnityEngine;
using UnityEngine.UI;


public class Hint : MonoBehaviour
{
    Image img;
    public float maxTime = 4;
    public float speed = 360;

    float t;
    // Start is called before the first frame update
    void Start()
    {
        img = GetComponent<Image>();
        t = 0;
        img.color = new Color(1, 1, 1, 0);
    }

    // Update is called once per frame
    void Update()
    {
        t += Time.deltaTime;


        float a = 1f;
        if (t < 0.5f)
        {
            a = t/0.5f;
        }
        else if (t > maxTime-1)
        {
            // With maxTime 4, t = 3.5 gives alpha 0.5.
            a = maxTime - t;
        }


        if (t > maxTime)
        {
            t = maxTime;
            Destroy(gameObject);
        }

        transform.eulerAngles -= Vector3.forward * Time.deltaTime * speed;
        img.color = new Color(1,1,1,a);
    }
}
