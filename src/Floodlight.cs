/*
 * Swings the object up to 10 degrees each way; offset shifts the phase.
 */
using UnityEngine;

public class Floodlight : MonoBehaviour {

	public float offset;

	void Update()
	{
		transform.localEulerAngles = new Vector3(0,0,Mathf.Sin(Time.time * 0.5f + offset) * 10);
	}
}
