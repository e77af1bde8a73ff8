/*
 * Shows up to two skill panels for a warlord: it fills them from the warlord's chosen trait and
 * active ability, animates them from the local origin to their resting spots, and hides them again
 * after a timed fade. Awake records each panel's editor position and hides both, and those stored
 * positions become the destinations later. The first DisplaySkills overload calls the second to
 * decide which panels are active, then animates only those. FadeSkills then runs a coroutine that
 * fades the shown panels and deactivates both.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Displays the warlord's skills as their info panel gets shown
/// </summary>
public class EnemySkillsDisplay : MonoBehaviour {
    public PowerToDisplay firstPower;
    public PowerToDisplay secondPower;
    private Vector2 firstPowerInitialPos;
    private Vector2 secondPowerInitialPos;

    /// <summary>
    /// Must run before any display call, because the destinations come only from these stored
    /// values. Hiding both here means activeSelf afterwards reflects only what the skill setup
    /// switched on.
    /// </summary>
    public void Awake() {
        firstPowerInitialPos = firstPower.transform.localPosition;
        secondPowerInitialPos = secondPower.transform.localPosition;
        firstPower.gameObject.SetActive(false);
        secondPower.gameObject.SetActive(false);
    }

    /// <summary>
    /// Displays the warlord's skills, moves them to their final positions and fades them after a delay
    /// </summary>
    public bool DisplaySkills( DeckAndWarlordData warlord, int warlordLevel, float timeToMove, CardSprites cardSprites, VarsGlobal globalVars ) {
        DisplaySkills( warlord.deckWarlord, (int)warlord.chosenHeroTrait, (int)warlord.chosenHeroPower, warlordLevel, cardSprites );

        Vector2 firstPowerDestinationPos = firstPowerInitialPos;
        Vector2 secondPowerDestinationPos = secondPowerInitialPos;
        Vector3 sizeOfPowerToDisplay = firstPower.transform.localScale;

        // With only one panel shown, it is lowered by one local unit; for example, an initial (0,
        // 2) becomes (0, 1).
        if ( firstPower.gameObject.activeSelf && !secondPower.gameObject.activeSelf ) {
            firstPowerDestinationPos = new Vector2( firstPowerDestinationPos.x, firstPowerDestinationPos.y - 1 );
        }

        if ( firstPower.gameObject.activeSelf ) {
            // Each active panel starts at a tenth of its size at the origin. It then moves and
            // grows back to the first panel's recorded scale, both over timeToMove.
            firstPower.transform.localScale = 0.1f * Vector3.one;
            firstPower.transform.localPosition = Vector2.zero;
            firstPower.transform.DOLocalMove( firstPowerDestinationPos, timeToMove, false ).SetEase( Ease.OutQuint );
            firstPower.transform.DOScale( sizeOfPowerToDisplay, timeToMove ).SetEase( Ease.OutQuint );
        }

        if ( secondPower.gameObject.activeSelf ) {
            secondPower.transform.localScale = 0.1f * Vector3.one;
            secondPower.transform.localPosition = Vector2.zero;
            secondPower.transform.DOLocalMove( secondPowerDestinationPos, timeToMove, false ).SetEase( Ease.OutQuint );
            secondPower.transform.DOScale( sizeOfPowerToDisplay, timeToMove ).SetEase( Ease.OutQuint );
        }

        FadeSkills( globalVars.timeToDisplayEnemySkills );

        // Reports whether at least one skill is shown, because an active ability falls back to the
        // first panel when no passive was set up.
        return firstPower.gameObject.activeSelf;
    }

    /// <summary>
    /// Displays the skills of the given warlord for the given level
    /// </summary>
    public void DisplaySkills( RawCardScript warlord, int passiveAbilityIndex, int activeAbilityIndex, int warlordLevel, CardSprites cardSprites ) {

        bool passiveSkill = false;
        // The passive shows only if its index is in range, its unlock level is at or below the
        // warlord's level, and it has non-empty localized text. For example, levelUnlock 3 with
        // warlordLevel 2 leaves the first panel hidden.
        if ( warlord.heroTrait != null && warlord.heroTrait.Length > passiveAbilityIndex &&
            warlord.heroTrait[ passiveAbilityIndex ].levelUnlock <= warlordLevel && !string.IsNullOrEmpty( warlord.heroTrait[ passiveAbilityIndex ].GetLocalizedCardDesc() ) ) {
            firstPower.SetupPower( warlord.heroTrait[ passiveAbilityIndex ], warlord, cardSprites );
            passiveSkill = true;
            firstPower.gameObject.SetActive( true );
        }

        if ( warlord.hasActiveAbility && warlord.activeAbilities.Count > activeAbilityIndex && warlord.activeAbilities[ activeAbilityIndex ].minHeroLevel <= warlordLevel ) {
            // The active ability takes the second panel only when the passive already claimed the
            // first, so a lone active ability appears in the first slot.
            PowerToDisplay powerToUpdate = passiveSkill ? secondPower : firstPower;
            powerToUpdate.SetupActiveAbility( warlord, activeAbilityIndex, cardSprites );
            powerToUpdate.gameObject.SetActive( true );
        }
    }

    /// <summary>
    /// Fade away the skills after a given delay
    /// </summary>
    public void FadeSkills( float delay ) {
        StartCoroutine( FadeSkillsAfterDelay( delay ) );
    }

    private System.Collections.IEnumerator FadeSkillsAfterDelay( float delay ) {

        yield return new WaitForSeconds( delay );

        float timeToFade = 1.0f;

        if ( firstPower.gameObject.activeSelf ) {
            firstPower.FadePower( 0, timeToFade );
        }

        if ( secondPower.gameObject.activeSelf ) {
            secondPower.FadePower( 0, timeToFade );
        }

        // Deactivation waits for the fade time to pass, and both panels are switched off
        // regardless of which ones were shown.
        yield return new WaitForSeconds( timeToFade );
        firstPower.gameObject.SetActive( false );
        secondPower.gameObject.SetActive( false );
    }
}
