/*
 * Drifts the object down and left, 0.5 units per second on each axis.
 */
using UnityEngine;

public class MoveBackPlane : MonoBehaviour
{
	void Start()
	{
    }

	void Update()
	{
		transform.position +=  (Vector3.down+Vector3.left) * Time.deltaTime * 0.5f;
    }
}
