/*
 * Keeps this object's Animation and MeshRenderer disabled until delay milliseconds after Awake,
 * then switches both on.
 */
using UnityEngine;

public class DelayAnimation : MonoBehaviour {
    Animation anim;
    MeshRenderer mr;
    public float delay;
    float start;

    void Awake () {
        start = Time.time;
        anim = GetComponent<Animation>();
        anim.enabled = false;
        mr = GetComponent<MeshRenderer>();
        mr.enabled = false;
    }

    void Update () {
        if (Time.time - start > delay / 1000f) {
            anim.enabled = true;
            mr.enabled = true;
        }
    }
}
