/*
 * Scales the object up on screens narrower than 16:9, e.g. by 1.78/1.33 on 4:3.
 */
using UnityEngine;

public class FixAspectRatio : MonoBehaviour {

	// Use this for initialization
	void Start () {
		float cameraAspect = (float)Camera.main.pixelWidth/Camera.main.pixelHeight;
        float rootAspect = (float)16/9;

        if(cameraAspect < rootAspect * 0.99f) {
            this.transform.localScale *= rootAspect/cameraAspect;
        }
	}
}
