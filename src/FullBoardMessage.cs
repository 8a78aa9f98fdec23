/*
 * Floats the message upward while fading it out over about one second, then destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FullBoardMessage : MonoBehaviour {

	CanvasGroup cg;

	// Use this for initialization
	void Start () {
		cg = GetComponent<CanvasGroup>();
		StartCoroutine(Disappear());
	}
	
	private IEnumerator Disappear()
	{
		float t = 1;
		
		while(t > 0)
		{
			t -= Time.deltaTime;
			transform.localPosition += Vector3.up * Time.deltaTime * 250;
			// Fully opaque for the first half second; alpha then falls linearly from 1 to 0.
			cg.alpha = (t > 0.5f) ? 1 : (t/0.5f);
			
			yield return new WaitForFixedUpdate();
		}
		
		Destroy(gameObject);
	}
}
