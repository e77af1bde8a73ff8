using UnityEngine;

/// <summary>
/// Handles a matchmaking for the player
/// </summary>
public class MatchMakerScript : MonoBehaviour {
}
