/*
 * Grows and spins a glow on a board cell while something is dragged near it, and makes sure the
 * cell has a FieldButton.
 */
using UnityEngine;

public class FieldCell : MonoBehaviour {

	public GameObject glow;
	
	float glowTime;
	
	bool glowing;
	
	float scale;
	float maxScale;

	/// <summary>
	/// Returns closeness as 1 minus distance/maxd, clamped to 0..1; with a 1000-pixel-high screen,
	/// maxd is 250 and a distance of 100 gives 0.6. If a drag ends while glowing, it returns the
	/// last value once and sets the target to 0, so Update shrinks and hides the glow.
	/// </summary>
	public float UpdateGlow(bool dragging, Vector3 pos)
	{
		float d = (transform.position - pos).magnitude;

		float maxd = 0.25f * Camera.main.pixelHeight;
		
		if(glowing && !dragging)
		{
			glowing = false;
			
			float s = maxScale;
			
			maxScale = 0;
			
			return s;
		}
		
		maxScale = (d/(maxd));
		
		if(maxScale > 1) maxScale = 1;
		
		maxScale = 1 - maxScale;
		
		if(!glowing && (dragging && d < maxd))
		{
			glowing = true;
			
			glowTime = 0;
			
			glow.SetActive(true);
			
			scale = 0;
			
			glow.transform.localScale = Vector3.one * scale;
		}
		
		return maxScale;
	}

	void Start ()
	{
		if(gameObject.GetComponent<FieldButton>() == null)
			gameObject.AddComponent<FieldButton>();
	}

	void Update () {
		if(glow.activeSelf)
		{
			if(scale < maxScale)
			{
				scale += Time.deltaTime * 4;
				if(scale > maxScale)
					scale = maxScale;
			}
			
			
			if(scale > maxScale)
			{
				scale -= Time.deltaTime * 4;
				
				if(scale < maxScale)
					scale = maxScale;
				
				if(scale == 0)
					glow.SetActive(false);
			}
			
			glowTime += Time.deltaTime;
			
			glow.transform.localScale = Vector3.one * scale;
			
			// Scale moves toward maxScale at 4 per second, and the glow spins at 100 degrees per
			// second.
			glow.transform.localEulerAngles = new Vector3(0,0,-glowTime * 100);
		}
	}
}
