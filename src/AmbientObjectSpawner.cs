/*
 * While the game field is not playing, clones a randomly chosen ambient object as a child of this
 * spawner after a random delay, then draws a new delay; the first wait is a quarter of a normal
 * one.
 */
using UnityEngine;

public class AmbientObjectSpawner : MonoBehaviour
{

    public MoveAmbientObject[] objects;

	public float delayMin = 0.0f;
	public float delayMax;

	private float delay;


	void Start () {

		// With delayMin 0 and delayMax 8 the first spawn comes after 0 to 2 seconds.
		this.delay = Random.Range(this.delayMin, this.delayMax) / 4;

    }
	
	// Update is called once per frame
	void Update () {
    
		if((!GameField.instance.IsPlaying()) && (this.delay > 0.0f) && (this.objects.Length > 0))
        {

            this.delay -= Time.deltaTime;

			if(this.delay <= 0.0f)
			{
				var prefab = this.objects[Random.Range(0, this.objects.Length)];
				var spawned = Object.Instantiate(prefab);
				spawned.gameObject.SetActive(true);
				spawned.transform.SetParent(this.transform);
				spawned.transform.localScale = prefab.transform.localScale;
				// If this draws 0, the delay > 0 check stops all further spawning.
				this.delay = Random.Range(this.delayMin, this.delayMax);
			}
		}
    }
}
