/*
 * Flies an object from its starting position to the target given to MoveTo, scaling and spinning
 * it on the way. On arrival it credits "Gems" or "Coins" through Backend and destroys the object.
 */
using UnityEngine;

public class ObjectMove : MonoBehaviour {

    Vector3 target;
    Vector3 start;
    float time = 0f;

    float offset = 0f;

    float speed = 0f;

    public int addCredits = 2;


    Vector3 start_scale;
    Vector3 target_scale;

    void Start () {
        start = transform.position;

    }

    public void MoveTo(Vector3 t, float targetScale = 0f, float speedMultiplier = 1f, int add = 2)
    {
        addCredits = add;
        target = t;
        offset = Random.Range(-0.1f, 0.1f);
        // With a random speed from 0.4 to 0.8 and a multiplier of 1, the trip takes between 1.25
        // and 2.5 seconds.
        speed = Random.Range(0.4f, 0.8f) * speedMultiplier;
        start_scale = transform.localScale;
        target_scale = transform.localScale;
        // A targetScale of 0 keeps the current scale for the whole trip.
        if (targetScale != 0f)
        {
            target_scale = new Vector3(targetScale ,targetScale, targetScale);
        }
    }
    void Update () {
        time += Time.deltaTime*1f*speed;
        if (time >= 1f)
        {
            time = 1f;
            // A non-negative add awards that many gems; any negative value awards exactly one coin
            // instead.
            if (addCredits >= 0)
            {
                 
                Backend.SetInt("Gems", Backend.GetInt("Gems", 0) + addCredits);
            }
            else
            { 
              
                Backend.SetInt("Coins", Backend.GetInt("Coins", 0) + 1);
            }
            Destroy(gameObject);
        }
         
         // The straight path gets a sine bulge that is zero at both ends: an offset of 0.1 over a
         // horizontal distance of 4 dips at most 0.4 at the midpoint, and a negative offset bends
         // it the other way.
         transform.position = (target - start) * time + start + Mathf.Sin(Mathf.PI * time) * offset * Vector3.down * Mathf.Abs(target.x - start.x);
        transform.localScale = (target_scale - start_scale) * time + start_scale;
        transform.localEulerAngles -= Vector3.forward * Time.deltaTime * 360f;
    }
}
