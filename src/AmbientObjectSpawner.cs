using UnityEngine;

public class AmbientObjectSpawner : MonoBehaviour
{

    public MoveAmbientObject[] objects;

	public float delayMin = 0.0f;
	public float delayMax;

	private float delay;


	void Start () {

		this.delay = Random.Range(this.delayMin, this.delayMax) / 4;

    }
	
	// Update is called once per frame
	void Update () {
    
		if((!GameField.instance.IsPlaying()) && (this.delay > 0.0f) && (this.objects.Length > 0))
        {

            this.delay -= Time.deltaTime;

			if(this.delay <= 0.0f)
			{
				var obj = this.objects[Random.Range(0, this.objects.Length)];
				var inst = (Object.Instantiate(obj) as MoveAmbientObject);
				inst.gameObject.SetActive(true);
				inst.transform.SetParent(this.transform);
				inst.transform.localScale = obj.transform.localScale;
				this.delay = Random.Range(this.delayMin, this.delayMax);
			}
		}
    }
}
