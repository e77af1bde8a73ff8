// The opponent's half of the pre-battle doors: search state, opponent found, and the post-battle result with rank and XP.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using I2.Loc;

/// <summary>
/// Shows the opponent's panel through one battle. SetManager must run first because the other
/// methods read manager for sounds, opponent data and XP tables. One Setup method for the battle
/// mode follows, then the found and post-battle steps. The coroutines only pace the display with
/// waits, and the caller yields on them to sequence the intro and results.
/// </summary>
public class EnemyPrebattleScript : MonoBehaviour
{
    public TextMeshPro enemyNamePreBattle;
    public TextMeshPro statusText;
    public RankDisplay playerRank;
    public RankDisplay enemyRank;
    public GameObject tipCantLoseRank;
    public GameObject searchingAnim;
    public GameObject flares;
    public GameObject victoryBanner;
    public GameObject defeatBanner;
    public GameObject xpGroup;
    public LevelBar levelBar;
    public TextMeshPro levelText;
    public TextMeshPro xpGainedText;
    public float xpStepTime = 0.5f;

    private BattleManager manager;

    public void SetManager(BattleManager manager)
    {
        // Hides every optional element so a reused panel starts blank, whatever the last battle
        // left showing.
        this.manager = manager;
        tipCantLoseRank.SetActive(false);
        playerRank.gameObject.SetActive(false);
        enemyRank.gameObject.SetActive(false);
        flares.SetActive(false);
        victoryBanner.SetActive(false);
        defeatBanner.SetActive(false);
        xpGroup.SetActive(false);
        searchingAnim.SetActive(false);
    }

    public void SetupRankedBattle()
    {
        ShowSearching("Battle/PreBattle/SearchingOpponent");
        // Only ranked battles play the search sound; casual shows its waiting text silently.
        manager.PlaySound(BattleSounds.SearchOpponent);
    }

    public void SetupCasualBattle()
    {
        ShowSearching("Battle/PreBattle/WaitingFriend");
    }

    public void SetupDungeonBattle()
    {
        searchingAnim.SetActive(false);
        enemyNamePreBattle.text = string.Empty;
        statusText.text = ScriptLocalization.Get("Battle/PreBattle/LoadingOpponent");
    }

    public void SetupPracticeBattle()
    {
        searchingAnim.SetActive(false);
        enemyNamePreBattle.text = string.Empty;
        statusText.text = ScriptLocalization.Get("Battle/PreBattle/ChoosePracticeOpponent");
    }

    public IEnumerator RankedOpponentFound()
    {
        searchingAnim.SetActive(false);
        manager.PlaySound(BattleSounds.FoundOpponent);
        // The name stays blank if no opponent data has arrived yet; the status text and the wait
        // still run.
        if (manager.enemyRawBattleData != null)
        {
            enemyNamePreBattle.text = manager.enemyRawBattleData.deckName;
        }
        statusText.text = ScriptLocalization.Get("Battle/PreBattle/OpponentFound");
        yield return new WaitForSeconds(manager.globalVars.introStageStepTime);
    }

    public void StartFlares()
    {
        flares.SetActive(true);
    }

    public void HideFlares()
    {
        flares.SetActive(false);
    }

    /// <summary>
    /// playerLost and enemyLost are not read here; the banners are cleared and ShowVictoryAnim sets
    /// them later.
    /// </summary>
    public void PostbattleSetup(int startingXP, bool playerLost, bool enemyLost, bool showXpBar)
    {
        searchingAnim.SetActive(false);
        victoryBanner.SetActive(false);
        defeatBanner.SetActive(false);
        tipCantLoseRank.SetActive(false);
        statusText.text = string.Empty;
        xpGroup.SetActive(showXpBar);
        if (showXpBar)
        {
            ShowXp(startingXP);
            xpGainedText.text = string.Empty;
        }
    }

    public IEnumerator ShowVictoryAnim(bool playerLost, bool enemyLost)
    {
        // Only an enemy loss without a player loss counts as victory. When both lose, the defeat
        // banner shows with the draw text, and when neither loses it is shown as defeat.
        bool victory = enemyLost && !playerLost;
        victoryBanner.SetActive(victory);
        defeatBanner.SetActive(!victory);
        statusText.text = ScriptLocalization.Get(victory ? "Battle/PostBattle/Victory" : (playerLost && enemyLost ? "Battle/PostBattle/Draw" : "Battle/PostBattle/Defeat"));
        yield return new WaitForSeconds(manager.globalVars.introStageStepTime);
    }

    public IEnumerator GrantXpAnim(int startingXP, int xpGained)
    {
        xpGroup.SetActive(true);
        xpGainedText.text = "+" + xpGained + " XP";
        // The level before the gain is kept so the level-up sound plays only when the new total
        // reaches a higher level, for example a gain that takes XP from level 3 into level 4.
        int startLevel = manager.globalVars.GetHeroLevel(startingXP);
        ShowXp(startingXP);
        yield return new WaitForSeconds(xpStepTime);
        // After one step the bar jumps straight to the new total, with no per-point animation.
        ShowXp(startingXP + xpGained);
        if (manager.globalVars.GetHeroLevel(startingXP + xpGained) > startLevel)
        {
            manager.PlaySound(BattleSounds.LevelUp);
        }
        yield return new WaitForSeconds(xpStepTime);
    }

    private void ShowXp(int xp)
    {
        levelText.text = manager.globalVars.GetHeroLevel(xp).ToString();
        levelBar.SetBarPercentage(manager.globalVars.GetProgressInLevel(xp));
    }

    private void ShowSearching(string term)
    {
        searchingAnim.SetActive(true);
        enemyNamePreBattle.text = string.Empty;
        statusText.text = ScriptLocalization.Get(term);
    }
}
