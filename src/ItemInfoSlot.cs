/*
 * Holds the UI references that one chain or result slot fills in.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemInfoSlot : MonoBehaviour
{
    public Image frame;
    public Text lvl;
    public Image icon;
    public Image back;
    public GameObject unknown;
}
