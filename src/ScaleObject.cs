/*
 * Pulses the object's scale around the scale it had at Start.
 */
using UnityEngine;

public class ScaleObject : MonoBehaviour {

	public float speed = 1;
	public float amplitude = 0.1f;
	public bool negative = false;
	Vector3 defaultScale;

	float t = 0;

	void Start () {
		defaultScale = transform.localScale;
	}
	
	void Update () {
		t += Time.deltaTime;
		if (negative) {
			// With amplitude 0.1 the factor swings from 0.9 to 1.1. The Abs branch keeps it from 1
			// to 1.1.
			transform.localScale = defaultScale * (1 + amplitude * Mathf.Sin(t * speed));
		}
		else {
			transform.localScale = defaultScale * (1 + Mathf.Abs(amplitude * Mathf.Sin(t * speed)));
		}
	}
}
