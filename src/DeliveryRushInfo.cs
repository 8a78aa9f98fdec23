using System.Collections.Generic;
using UnityEngine;

// The delivery rush order panel. Its buttons are hidden in this build and never shown, so it only
// keeps its order list (tile names) for the board's checkmarks.
public class DeliveryRushInfo : MonoBehaviour
{
	public List<string> orders = new List<string>();

	public bool HasTileInOrder(string tileName)
	{
		return orders.Contains(tileName);
	}

	public void UpdateStatus(GameField gf)
	{
	}

	public void Show(GameField gf)
	{
		gameObject.SetActive(true);
	}

	public void UpdateEvent(GameField gf)
	{
	}
}
