/*
 * Fills the rank-up popup. It shows the new tier's division label, built from two localized
 * strings, and takes the rank sprite and current rating from the manager's player data.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class RankUpPopup : PopupMenu
{
    [SerializeField]
    GameMenuManager manager;

    [SerializeField]
    Image rankIcon;

    [SerializeField]
    TMP_Text currentRank;

    [SerializeField]
    TMP_Text divisionText;

    public void Setup(int newTier)
    {
        // The tier number completes the localization key, so tier 3 looks up
        // "MainMenu/Leagues/Tier3".
        divisionText.text = ScriptLocalization.Get("MainMenu/Leagues/RankUpNewDivisionLabel") + " " + ScriptLocalization.Get("MainMenu/Leagues/Tier" + newTier);
        rankIcon.sprite = manager.playerData.GetPlayerRankSprite();
        currentRank.text = manager.playerData.currentEloRating.ToString();
    }
}
