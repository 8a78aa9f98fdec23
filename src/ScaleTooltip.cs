/*
 * Pop-in animation that grows the object from zero to its default scale, optionally fading it in
 * step.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScaleTooltip : MonoBehaviour {

	public float speed = 1;
	public float delay = 0;
	public bool animateAlpha = false;
	public bool animateScale = true;
	public float overrideScale = 0;
	Vector3 defaultScale;

	float t = 0;

	/// <summary>
	/// Runs before Start, so ResetTooltip still sees the real scale even after zeroing it.
	/// </summary>
	void Awake() {
		defaultScale = transform.localScale;
		if (overrideScale > 0) {
			defaultScale = Vector3.one * overrideScale;
		}
	}
	void Start () {
		ResetTooltip();
	}

	public void ResetTooltip() {
		if (animateScale) {
			transform.localScale = Vector3.zero;
		}
		// A negative start makes a delay: t rises by speed * 4 per second, so a delay of 1 at
		// speed 1 waits 0.25 seconds.
		t = -delay;
	}
	
	void Update () {
		t += Time.deltaTime * speed * 4;
		if (animateScale && t >= 0) {
			transform.localScale = defaultScale * GameField.easeInOutBack(t);
		}
		// Alpha is the x scale divided by the default x scale. It follows the scale animation, or
		// the object's current scale when animateScale is off.
		if (animateAlpha && GetComponent<Image>() != null) {
			GetComponent<Image>().color = new Color(1,1,1, transform.localScale.x / defaultScale.x);
		}
		if (animateAlpha && GetComponent<CanvasGroup>() != null) {
			GetComponent<CanvasGroup>().alpha = transform.localScale.x / defaultScale.x;
		}
		if (animateAlpha && GetComponent<Text>() != null) {
			Color c = GetComponent<Text>().color;
			GetComponent<Text>().color = new Color(c.r, c.g, c.b, transform.localScale.x / defaultScale.x);
		}
	}
}
