/*
 * Moves a character through the waypoints in behavior. Each state moves it linearly from where the
 * previous state ended to pos over time seconds, turns it toward rotation, then holds for delay
 * seconds before the next state. After the last state it stops.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[System.Serializable]
public class BehaviorState
{
	public Vector3 pos;
	public float time;
	public float rotation;
	public float delay;
}

public class Customer : MonoBehaviour 
{
	public BehaviorState[] behavior;

	Animator anim;
	int id;
	float time;
	Vector3 prevPos;
	float rotation;

	void Start()
	{
		anim = GetComponent<Animator>();
		prevPos = transform.position;
		rotation = transform.localEulerAngles.y;
	}

	void Update()
	{
		if(id >= behavior.Length) return;

		float _t = time / behavior[id].time;
		
		if(_t > 1) _t = 1;

		anim.SetBool("walk", _t < 1);

		transform.position = (behavior[id].pos - prevPos) * _t + prevPos;

		// Yaw closes 10% of the remaining gap each frame.
		rotation += (behavior[id].rotation - rotation) * 0.1f;

		transform.localEulerAngles = new Vector3(0, rotation, 0);

		transform.rotation = Quaternion.AngleAxis(30, Vector3.right) * transform.rotation; 
		
		time += Time.deltaTime;

		if(time > behavior[id].time + behavior[id].delay)
		{
			time = 0;
			prevPos = transform.position;
			id++;
		}
	}
}
