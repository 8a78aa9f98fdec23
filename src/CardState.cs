/*
 * Holds one card's recorded state: its pile, parent, position, rotation, sibling order,
 * visibility, chains, grass, stone, padlock count and the list of cards in overlap.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardState
{
	public int pile;
	public bool enabledCard;
	public Card self;
	public bool active;
	public Transform parent;
	public Vector3 position;
	public float rotation;
	public int siblingIndex;
	public bool visible;
	public bool chains;
	public bool grass;
	public bool stone;
	public int padlock;
	public List<Card> overlap;
}
