/*
 * Holds the references for one map entry, which Locations turns on and off.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocationSlot : MonoBehaviour
{

    public int id;

    public Image active;
    public Image inactive;
    public Button button;
    public GameObject padlock;
    public GameObject outline;
}
