/*
 * Asset holding named references to the TutorialTip assets, so code can reach each tip through a
 * single library object. It has no logic of its own.
 */
using UnityEngine;

public class TutorialTipLibrary : ScriptableObject
{
    public TutorialTip ambushSmirkilTip;
    public TutorialTip healthIconTip;
    public TutorialTip attackIconTip;
    public TutorialTip actionsLeftTip;
    public TutorialTip playCardTip;
    public TutorialTip defeatEnemyTip;
    public TutorialTip endTurnTip;
    /// <summary>
    /// Left and Right variants are separate fields, so each side needs its own assigned tip asset.
    /// </summary>
    public TutorialTip cantAttackTipLeft;
    public TutorialTip cantAttackTipRight;
    public TutorialTip notEnoughManaTip;
    public TutorialTip manaTip;
    public TutorialTip buildingSmirkilTip;
    public TutorialTip spellTip;
    public TutorialTip heroAttackTipRight;
    public TutorialTip heroAttackTipLeft;
    public TutorialTip activeAbilitySmirkilTip;
    public TutorialTip showManaTip;
    public TutorialTip showManaTip2;
    public TutorialTip selectUnitLeft;
    public TutorialTip selectUnitRight;
    public TutorialTip cardCostTip;
    public TutorialTip activeAbilityUseTip;
    public TutorialTip playCardTip2;
    public TutorialTip attackBlockTipLeft;
    public TutorialTip attackBlockTipRight;
    public TutorialTip playCardTip3;
}
