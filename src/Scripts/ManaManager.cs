using UnityEngine;
using DG.Tweening;
using TMPro;

/// <summary>
/// Manages the battler's mana and how it is displayed
/// </summary>
public class ManaManager : MonoBehaviour {

    public ManaGem[] manaSlots;

    public TextMeshPro manaText;

    public SpriteRenderer noManaSprite;

    public float timeToCreateMana = 0.2f;

    public float timeToRefillMana = 0.2f;

    /// <summary>
    /// Display the battler's total mana and how much of it is still available
    /// </summary>
    public void ShowMana( int totalMana, int availableMana ) {

        // Slots below totalMana are shown, the first availableMana of them faded in and the rest
        // faded out; e.g. 5 total and 3 available fills slots 0–2, empties 3–4 and hides the rest.
        for ( int i = 0; i < manaSlots.Length; ++i ) {
            if ( i < totalMana ) {
                // Mana available
                manaSlots[ i ].gameObject.SetActive( true );
                if ( i < availableMana ) {
                    // Already filled
                    RefillManaSlot( i );
                }
                else {
                    // Create empty
                    EmptyManaSlot( i );
                }
            }
            else {
                manaSlots[ i ].gameObject.SetActive( false );
            }
        }
        manaText.text = availableMana.ToString();
    }

    /// <summary>
    /// Creates a new mana at the given slot
    /// </summary>
    public void CreateNewMana( int manaNum, bool filled ) {
        // manaNum counts from 1, so it maps to slot manaNum - 1, and values past the slot count
        // are ignored.
        if ( manaNum > manaSlots.Length ) {
            return;
        }
        manaSlots[ manaNum - 1 ].gameObject.SetActive( true );
        // Alpha is set at once here, unlike the tweened refill.
        SupportMethods.SetSpriteAlpha( manaSlots[ manaNum - 1 ].manaIcon, filled ? 1 : 0 );
    }

    private void RefillManaSlot( int slot ) {
        manaSlots[ slot ].manaIcon.DOFade( 1, timeToRefillMana );
    }

    private void EmptyManaSlot( int slot ) {
        manaSlots[ slot ].manaIcon.DOFade( 0, timeToRefillMana );
    }
}
