/*
 * Plays a flipbook by activating one GameObject from frames at a time. It also bobs the icon above
 * its starting position by |sin(2·time)|·floatHeight.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class AnimatedIcon : MonoBehaviour
{
    public List<GameObject> frames;
    public int fps = 24;
    public float floatHeight = 1;

    Vector3 defaultPos;

    void Start()
    {
        defaultPos = transform.localPosition;
        NextFrame();
    }

    void NextFrame()
    {
        if (frames.Count == 0)
            return;

        foreach (GameObject go in frames)
            go.SetActive(false);

        // The frame comes from the global fixed time, not a counter: fps 24, 5 frames and time 1.1
        // give 26 % 5 = 1.
        frames[(int)(Time.fixedTime * fps) % frames.Count].SetActive(true);

        transform.localPosition = defaultPos + Vector3.up * Mathf.Abs(Mathf.Sin(Time.fixedTime*2)) * floatHeight;
    }

    void Update()
    {
        NextFrame();
    }
}
