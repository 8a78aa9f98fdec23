/*
 * Turns the object about its z axis at 30 degrees per second by decreasing the angle each frame.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {
        transform.localEulerAngles -= Vector3.forward * Time.deltaTime*30f;
    }
}
