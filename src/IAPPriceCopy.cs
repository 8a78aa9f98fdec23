/*
 * Mirrors this object's Text into the price Text every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPPriceCopy : MonoBehaviour
{
    public Text price;
    private Text text;
    void Awake()
    {
        text = GetComponent<Text>();
    }

    void Update()
    {
        price.text = text.text;
    }
}
