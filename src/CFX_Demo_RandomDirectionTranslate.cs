/*
 * Moves the object in a straight line at a fixed speed along a direction picked once at start,
 * optionally drifting with gravity.
 */
using UnityEngine;

/// <summary>
/// CFX Demo random direction translate.
/// </summary>
public class CFX_Demo_RandomDirectionTranslate : MonoBehaviour 
{	
	public float speed = 30.0f;							//Translation speed
	public Vector3 baseDir = new Vector3(0, 0, 0); 		//The base direction (will be added to the random direction)
	public Vector3 axis = new Vector3(0, 0, 1);			//Used axis to produce the random direction

	public bool gravity;								//Add gravity to the movement?

	private Vector3 dir; 								//The real direction

	void Start ()
	{
		//Initialize the random direction
		dir = new Vector3(Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f)).normalized;
		// Components start positive, so after scaling by the default axis only a z value between 0
		// and 1 remains before baseDir is added.
		dir.Scale(axis);
		dir += baseDir;
	}
	
	//Move the gameobject
	void Update ()
	{
		transform.Translate(dir * speed * Time.deltaTime);
		//Apply gravity
		if(gravity){
			// Gravity acts as a constant per-second offset, so the fall speed never builds up.
			transform.Translate(Physics.gravity * Time.deltaTime);
		}
	}
}
