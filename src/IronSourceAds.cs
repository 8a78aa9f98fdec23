/*
 * Declares an empty component with no fields or behavior of its own.
 */
using UnityEngine;
using UnityEngine.Events;



public class IronSourceAds : MonoBehaviour
{
}
