/*
 * A component holding a destination rotation, identity unless it is set otherwise.
 */
using UnityEngine;

public class MovePoint : MonoBehaviour
{
	public Quaternion destRotation = Quaternion.identity;
}
