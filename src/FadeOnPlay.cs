using UnityEngine;

public class FadeOnPlay : MonoBehaviour {

	CanvasGroup cg;

	// Use this for initialization
	void Start () {
		cg = GetComponent<CanvasGroup>();
	}
	
	// Update is called once per frame
	void Update () {

		if(GameField.instance.IsPlaying())
			cg.alpha += Time.deltaTime;
		else
			cg.alpha -= Time.deltaTime;
	}
}
