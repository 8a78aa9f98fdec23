/*
 * Orbits the object around rotationCenter about the world up axis at speed degrees per second; the
 * static rotating flag pauses or resumes every instance at once.
 */
using UnityEngine;

/// <summary>
/// CFX Demo rotate camera.
/// </summary>
public class CFX_Demo_RotateCamera : MonoBehaviour 
{	
	public float speed = 30.0f;						//Rotate speed
	public Transform rotationCenter;				//Transform used as the rorate center
	public static bool rotating = true;				//Should we rotate

	//Rotate around the transform if needed
	void Update ()
	{
		if(rotating){
			transform.RotateAround(rotationCenter.position, Vector3.up, speed * Time.deltaTime);
		}
	}
}
