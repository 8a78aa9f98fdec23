/*
 * Component that has only a static field of its own type and no behaviour.
 */
using UnityEngine;

public class PurchaseListener : MonoBehaviour {

	public static PurchaseListener instance;

}
