/*
 * Holds the icon Image that NewLevel fills on each cloned reward slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewLevelSlot : MonoBehaviour
{

    public Image icon;
}
