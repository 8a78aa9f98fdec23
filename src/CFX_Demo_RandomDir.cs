/*
 * Gives the object a random rotation once at start, with each Euler angle drawn between min and
 * max; the defaults turn it only around the vertical axis, by 0 to 360 degrees.
 */
using UnityEngine;

/// <summary>
/// CFX Demo random dir.
/// </summary>
public class CFX_Demo_RandomDir : MonoBehaviour
{
	public Vector3 min = new Vector3(0.0f, 0.0f, 0.0f);	//Random minimum angle
	public Vector3 max = new Vector3(0.0f, 360.0f, 0.0f);//Random maximum angle	

	void Start ()
	{
		//Apply a random angle to the gameobject
		transform.eulerAngles = new Vector3(
			Random.Range(min.x, max.x),
			Random.Range(min.y, max.y),
			Random.Range(min.z, max.z));
	}
}
