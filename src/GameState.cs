/*
 * Holds the combo counters and the recorded state of the cards.
 */
using System.Collections.Generic;

public class GameState
{
	public int combo;
	public int maxCombo;
	public List<CardState> cards;
}
