/*
 * Reveals the listed objects one after another. Object i fires when elapsed time reaches
 * i/objectsPerSecond + delay + 0.1: its Animation plays, and it is first activated unless hide is
 * set. With 5 per second and no delay, the times are 0.1, 0.3, 0.5 seconds.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShowHideGroupObjects : MonoBehaviour
{
    public bool hide;
    public float objectsPerSecond = 5;
    public float delay;
    public GameObject[] list;

    float prevTime;
    float time;


    void Start()
    {
        if(!hide)
        {
            foreach(GameObject o in list)
                o.SetActive(false);
        }
        
    }

    void Update()
    {
        time += Time.deltaTime;

        for (int i = 0; i < list.Length; i++)
        {
            float showTime = (float)i / objectsPerSecond + delay+0.1f;
            // Comparing with the previous frame's time fires each object exactly once, as the time
            // passes its threshold.
            if(time>=showTime&&prevTime<showTime)
            {
                if(!hide)
                list[i].SetActive(true);
                list[i].GetComponent<Animation>().Play();
            }
        }
        prevTime = time;
    }
}
