/*
 * Turns the object to a random local rotation once at start, with each angle scaled by rotation,
 * then moves it along axis in its own space at speed units per second, so its heading follows that
 * random turn.
 */
using UnityEngine;

public class CFX_Demo_Translate : MonoBehaviour {



	public float speed = 30.0f;						//Translation speed

	public Vector3 rotation = new Vector3(0, 0, 1);	//Maximum angle by axis
	public Vector3 axis = new Vector3(0, 0, 1);		//Used axis

	private Vector3 dir; 							//Real angle

	public bool gravity;							//Add gravity to the movement?

	void Start ()
	{
		dir = new Vector3(Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f));
		dir.Scale(rotation);
		transform.localEulerAngles = dir;
	}

	//Move the gameobject
	void Update ()
	{
		transform.Translate(axis * speed * Time.deltaTime, Space.Self);
	}
}
