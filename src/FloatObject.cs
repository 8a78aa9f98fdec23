using UnityEngine;

public class FloatObject : MonoBehaviour {
	
	public int delta = 10;
	
	public int speed = 1;

	public int offset;
	
	Vector3 pos;

	// Use this for initialization
	void Start () {
		pos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		
		transform.localPosition = pos + (Vector3.up * Mathf.Sin(Time.time * speed + offset)) * delta;
	}
}
