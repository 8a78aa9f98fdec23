/*
 * Spins the object each frame by rotation degrees per second on each axis, in self or world space
 * as chosen.
 */
using UnityEngine;

/// <summary>
/// CFX_AutoRotate.
/// </summary>
public class CFX_AutoRotate : MonoBehaviour 
{
	public Vector3 rotation;		//Rotation speed
    public Space space = Space.Self;	

	//Rotate
	void Update ()
	{
		transform.Rotate(rotation * Time.deltaTime, space);
	}
}
