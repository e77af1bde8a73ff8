/*
 * Popup that shows the result of a finished tournament or league and lets the player claim the
 * reward. Setup stores the callback, chooses the title and rank text by event id, and fills the
 * reward slots from the prize list. CollectTournamentReward shows a blocking spinner, asks
 * PlayerDataManager to claim the reward, stops the spinner when the reply arrives, and calls the
 * stored callback only on success.
 */
using System.Collections.Generic;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentResultPopup : PopupMenu
{
    [SerializeField] private GameMenuManager manager = default;
    [SerializeField] private List<TournamentRewardElement> rewards = default;
    [SerializeField] private TMP_Text tournamentTitle = default;
    [SerializeField] private TMP_Text rankLabel = default;
    public ButtonSounds buttonSound;

    System.Action onRewardCollected;

    public void Setup(OnlineTournamentReward tournamentReward, CardSprites cardSprites, 
        System.Action OnRewardCollected)
    {
        onRewardCollected = OnRewardCollected;
        if (tournamentReward.eventId == "League")
        {
            string title = string.Empty;
            // A positive event version is the season number placed into the title; zero or less
            // uses the preseason title.
            if (tournamentReward.eventVersion > 0)
            {
                title = I2.Loc.ScriptLocalization.Get("MainMenu/Leagues/SeasonResultsTitle");
                // The replace runs only when the localized text contains the placeholder, so a
                // title without it is used unchanged.
                if(title.Contains("{SEASON_NUMBER}"))
                {
                    title = title.Replace("{SEASON_NUMBER}", tournamentReward.eventVersion.ToString());
                }
            }
            else
            {
                title = I2.Loc.ScriptLocalization.Get("MainMenu/Leagues/PreseasonResultsTitle");
            }
            tournamentTitle.text = title;
            
            // Positions below 1000000 are shown counting from one, so position 0 reads as 1;
            // larger values show the division tier text instead.
            if(tournamentReward.position < 1000000)
            {
                rankLabel.text = I2.Loc.ScriptLocalization.Get("MainMenu/Leagues/LeaguePositionLabel") + " " + 
                    (tournamentReward.position + 1).ToString();
            }
            else
            {
                rankLabel.text = I2.Loc.ScriptLocalization.Get("MainMenu/Leagues/LeagueDivisionLabel") + " " + 
                    SupportMethods.GetLocalizedTierText(tournamentReward.tier);
            }
        }
        else if (tournamentReward.eventId == "ClosedDeck")
        {
            tournamentTitle.text = I2.Loc.ScriptLocalization.Get("MainMenu/Tournaments/ArenaPrizes");
            // For this event the position value is shown as a number of victories, with no shift
            // by one.
            rankLabel.text = I2.Loc.ScriptLocalization.Get("MainMenu/Tournaments/DataVictories") + ": " + tournamentReward.position;
        }
        else
        {
            tournamentTitle.text = I2.Loc.ScriptLocalization.Get("MainMenu/Tournaments/ResultsTitle");
            rankLabel.text = I2.Loc.ScriptLocalization.Get("MainMenu/Tournaments/RankLabel") + " " +
                (tournamentReward.position + 1).ToString();
        }
        // Slots beyond the number of prizes are hidden, and prizes beyond the number of slots are
        // not shown.
        for (int i = 0; i < rewards.Count; i ++)
        {
            if (i < tournamentReward.prizes.Count)
            {
                rewards[i].gameObject.SetActive(true);
                rewards[i].SetPrize(tournamentReward.prizes[i], cardSprites);
            }
            else
            {
                rewards[i].gameObject.SetActive(false);
            }
        }
    }

    public void CollectTournamentReward()
    {
        // A spinning overlay means a claim is already in progress, so repeated taps return at
        // once.
        if (manager.blockingOverlay.isSpinning)
        {
            Debug.LogWarning("CollectTournamentReward in progress");
            return;
        }

        manager.blockingOverlay.StartSpinning(true, true, true);

        PlayerDataManager.singletonManager.CollectTournamentReward(
            (PlayFabErrorCode error) =>
            {
                manager.blockingOverlay.StopSpinning();
                if (error == PlayFabErrorCode.Success)
                {
                    // On any error the spinner stops and the callback is not called, so the popup
                    // stays and the claim can be tried again.
                    onRewardCollected.Invoke();
                }
                return;
            }
        );
    }

    public void PlayButtonSound()
    {
        SoundAsset soundToPlay = GameStaticData.GetStaticSound(buttonSound);
        // Plays nothing if there is no audio source or no sound asset is found for buttonSound.
        if (audioSource != null && soundToPlay != null)
        {
            audioSource.PlayOneShot(soundToPlay.clip, soundToPlay.volume);
        }
    }
}
