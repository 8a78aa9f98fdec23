using UnityEngine;

public class DelayAnimation : MonoBehaviour {
    Animation anim;
    MeshRenderer mr;
    public float delay;

    void Awake () {
        anim = GetComponent<Animation>();
        anim.enabled = false;
        mr = GetComponent<MeshRenderer>();
        mr.enabled = false;
    }

    void Update () {
        if (Time.time > delay / 1000f) {
            anim.enabled = true;
            mr.enabled = true;
        }
    }
}
