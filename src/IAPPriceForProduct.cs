/*
 * On start, caches the attached Text and hides the crossed object if one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPPriceForProduct : MonoBehaviour
{
    public string productId;
    public GameObject crossed;
    Text text;

    void Start()
    {
        text = GetComponent<Text>();
        if (crossed!=null)
            crossed.SetActive(false);
    }
    void Update()
    {
        
    }


}
