/*
 * Bonus is a floating score label. SetBonus shows a plus or minus sign and the absolute value, and
 * Update drifts the label upward, then shrinks and fades it after 0.7 seconds and destroys it at
 * zero alpha. Building holds resource costs and gains and measures its size from its mesh.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class Bonus : MonoBehaviour
{
    public Text bonus;
    public GameObject plus;
    public GameObject minus;

    CanvasGroup cg;
    float t=0;

    void Start()
    {
        cg = GetComponent<CanvasGroup>();
    }

    public void SetBonus(int score)
    {
        plus.SetActive(score >= 0);
        minus.SetActive(score < 0);
        if (score < 0)
            score = -score;
        bonus.text = score.ToString();
    }

    void Update()
    {
        // Rises 5% of the screen height per second, whatever the resolution.
        transform.localPosition += Vector3.up * Time.deltaTime * Camera.main.pixelHeight * .05f;
        t += Time.deltaTime;
        if (t > 0.7f)
        {
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.deltaTime * 5);
            cg.alpha -= Time.deltaTime * 2;
            // CanvasGroup clamps alpha at 0, so this exact comparison is reached.
            if (cg.alpha == 0)
                Destroy(gameObject);
        }
    }
}

public class Building : MonoBehaviour
{
    public int requireGold;
    public int requireIron;
    public int requireStone;
    public int requireFood;

    public int increaseGold;
    public int increaseIron;
    public int increaseStone;
    public int increaseFood;

    [HideInInspector]
    public float radius;


    void Start()
    {
        // The radius is the distance from the bounds centre to a corner: extents (1,2,2) give 3.
        radius = GetComponent<MeshRenderer>().bounds.extents.magnitude;
    }

    void Update()
    {

    }
}
