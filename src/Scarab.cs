/*
 * Flies a scarab to a target in two legs: first to a random waypoint off to one side, then to the
 * target, where it lands. Each leg is a FlyNow coroutine whose callback starts the next step. The
 * final callback destroys the object and, unless told otherwise, adds one to the "scarabs" count
 * in Backend.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
public class Scarab : MonoBehaviour
{
    
    void Start()
    {
       
    }

    public GameObject body;
    public void Fly(Vector3 targetPos, float posDelta = -1f, bool addScarab = true)
    {
        targetPos.z = transform.position.z;
        gameObject.SetActive(true);
        Vector3 dir = targetPos - transform.position;
        float distForwards = Random.Range(dir.magnitude / 4f,dir.magnitude / 1.5f);
        float distSide = Random.Range(dir.magnitude / 4f, dir.magnitude / 1.5f);
        dir.Normalize();
        // The waypoint lies a quarter to two thirds of the distance along the direction, scaled by
        // posDelta (default -1, so behind the start), plus a perpendicular offset of similar size.
        Vector3 firstPos = transform.position + dir * distForwards *posDelta;
        firstPos += new Vector3(dir.y, -dir.x ,0f)*distSide*1f;

        StartCoroutine(FlyNow(firstPos, 0f, false, () =>
           {
               StartCoroutine(FlyNow(targetPos, 1f, true, () =>
                  {
                      Destroy(gameObject);

                      if (addScarab)
                      {
                          Backend.SetInt("scarabs", Backend.GetInt("scarabs", 0) + 1);
                      }
                  }));

           }));
    }

    IEnumerator FlyNow(Vector3 pos, float minScale, bool land, UnityAction endFly)
    {

        Vector3 startPos = transform.position;

        float tfly = 0f;
        float h = minScale;
        // Distance in the x-y plane only, used to measure how far along the leg the scarab is.
        float dist = (new Vector2(startPos.x, startPos.y) - new Vector2(pos.x, pos.y)).magnitude;
 
        while (true)
        {
            tfly += Time.deltaTime;
            Vector3 dir = pos - transform.position;
            dir.z = 0f;
            float left = dir.magnitude / dist;
            if (left > 1f) left = 1f;
            if (left < 0f) left = 0f;
            // After the inversion, left is the progress fraction: 0 at the start and 1 at the
            // goal.
            left = 1f - left;
 
            // For the first second the heading turns gradually toward the goal; after that it
            // moves 20% of the way there each step so it homes in.
            if (tfly < 1f)
            {
            transform.up = Vector3.Slerp(transform.up, dir, Time.deltaTime*2f);
            }
            else
            {
            transform.up += (dir.normalized - transform.up) * 0.2f;
            }

            // Moves along its heading at about 4.6 units per second (1540 × 0.003).
            transform.position = Vector3.MoveTowards(transform.position, transform.position + transform.up * 10f, 1540f * Time.deltaTime * 0.003f);
            
            // h lifts the body above the root by up to 1.54 units and enlarges the scale by up to
            // 10%.
            body.transform.position = transform.position + Vector3.up * h *1540f*0.001f;
            float s = 0.462f;
            transform.localScale = Vector3.one * (s+(h * s* 0.1f));

            // A leg ends at 95% progress or after 5 seconds. Before the halfway point the body
            // climbs; after it, only a landing leg descends. h stays within 0 to 1.
            if (left < 0.95f && tfly <= 5f)
            {

                if (left > 0.5f)
                {
                    if(land)
                        h -= Time.deltaTime;
                }
                else { h += Time.deltaTime; }

                if (h > 1f) h = 1f;
                if (h < 0f) h = 0f;
            }
            else { break; }
            yield return new WaitForFixedUpdate();
        }

        endFly?.Invoke();

    }

    void Update()
    {
        
    }
}
