/*
 * References to one offer row's widgets, which Shop fills in and wires per clone.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopSlot : MonoBehaviour
{
    public Image icon;
    public Text left;
    public Button buyCoin;
    public Text priceCoin;
    public Button buyGem;
    public Text priceGem;
    public Button buyFree;
    public GameObject checkmark;
}
