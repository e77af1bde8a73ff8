using UnityEngine;

/// <summary>
/// Represents a mana used by a battler
/// </summary>
public class ManaGem : MonoBehaviour {
    /// <summary>
    /// ManaManager fades this icon to alpha 1 for available mana and to 0 for spent mana.
    /// </summary>
    public SpriteRenderer manaIcon;
    public SpriteRenderer usedSprite;
}
