using UnityEngine;
using UnityEngine.Events;

// Added at run time: after a delay (seconds) flies the object to the target at a speed (trips a
// second), shrinking no lower than minScale, then calls back.
public class TileMove : MonoBehaviour
{
	public float minScale = 0f;
	private Vector3 start;
	private Vector3 target;
	private float startScale;
	private UnityAction onArrive;
	private float delay;
	private float speed;
	private float t;
	private bool moving;

	public void Move(Vector3 _target, UnityAction _onArrive, float _delay = 0f, float _speed = 1f)
	{
		start = transform.position;
		target = _target;
		startScale = transform.localScale.x;
		onArrive = _onArrive;
		delay = _delay;
		speed = _speed;
		t = 0f;
		moving = true;
	}

	private void Update()
	{
		if (!moving)
		{
			return;
		}
		delay -= Time.deltaTime;
		if (delay < 0f)
		{
			t = Mathf.Min(1f, t + Time.deltaTime * speed);
		}
		transform.position = Vector3.Lerp(start, target, t);
		transform.localScale = Vector3.one * (startScale * (1f - t) > minScale ? startScale * (1f - t) : minScale);
		if (t >= 1f)
		{
			moving = false;
			onArrive();
		}
	}
}
