using UnityEngine;

public class NoAdsCheck : MonoBehaviour
{
	
	// Update is called once per frame
	void Update ()
	{
		gameObject.SetActive(false);
	}
}
