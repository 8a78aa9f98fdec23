/*
 * Holds the tiles of one named merge chain and answers questions about the whole chain. Each check
 * returns true as soon as any tile qualifies, and false for an empty array.
 */
using System;
using UnityEngine;

[Serializable]
public class MergeSequence
{
	public string name;
	public Tile[] tiles;

	public bool IsEnergy()
	{
		foreach (var tile in tiles)
		{
			if (tile.maxEnergy > 0)
			{
				return true;
			}
		}

		return false;
	}
	
	public bool IsSingleEnergy()
	{
		foreach (var tile in tiles)
		{
			if (tile.maxEnergy > 0 && tile.container.Length > 1)
			{
				return true;
			}
		}

		return false;
	}
	
	public bool IsAvailableForOrder()
	{
		foreach (var tile in tiles)
		{
			if (tile.availableForOrder)
			{
				return true;
			}
		}

		return false;
	}
}
