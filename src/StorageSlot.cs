/*
 * Holds one storage slot's icon, its price text, and its info, place and buy buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorageSlot : MonoBehaviour
{
    public Image icon;
    public Button info;
    public Button place;
    public Text price;
    public Button buy;
}
