/*
 * Declares an empty component with no fields or behavior.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class IAPPriceText : MonoBehaviour
{
	
}
