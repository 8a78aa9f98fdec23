using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MoveAmbientObject : MonoBehaviour
{
	public float time = 10f;
	public UnityEngine.Vector3 from;
	public UnityEngine.Vector3 to;
	public int fps = 24;
	public Sprite[] frames;
	public Image image;

	private float t = 0;


	// Start is called before the first frame update
	void Start()
	{
        transform.localPosition = from;
    }

	// Update is called once per frame
	void Update()
	{
		t += Time.deltaTime;

		if (t >= time)
		{
			Destroy(gameObject);
			return;
		}

		transform.localPosition = (to - from) * (t / time) + from;

		if (image != null && frames.Length > 0)
		{
			int i = (int)(t * fps) % frames.Length;
			image.sprite = frames[i];
		}
    }
}
