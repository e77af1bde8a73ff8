/*
 * ScriptableObject asset holding a list of PrebuiltDeck entries, edited in the Unity editor.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimedEventDecks : ScriptableObject
{
	public List<PrebuiltDeck> availableDecks;
}
