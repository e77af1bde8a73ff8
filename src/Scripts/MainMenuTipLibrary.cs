using UnityEngine;

/// <summary>
/// Library of tips to be displayed throughout the game
/// </summary>
public class MainMenuTipLibrary : ScriptableObject {

    /// <summary>
    /// Each array holds the tips for one screen or popup, set on the asset.
    /// </summary>
    public TutorialTip[] mainMenuFirstTimeTips;
    public TutorialTip[] questsPopupTips;
    public TutorialTip[] skillsPopupTips;
    public TutorialTip[] changeWarlordTips;
    public TutorialTip[] playTips;
    public TutorialTip[] mineTips;
}
