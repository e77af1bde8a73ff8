/*
 * Popup with an achievements tab and two PlayFab leaderboard tabs, one for this season and one for
 * the previous season. OnOpened builds one AchievementUIElement row per achievement, reusing
 * existing children by position so reopening does not duplicate rows. Each leaderboard toggle
 * fetches entries asynchronously with a spinner showing. The rows are then filled by the same
 * reuse-by-index scheme, and leftover rows are destroyed. UpdateAchievement refreshes a single row
 * after a claim without rebuilding the list.
 */
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsPopup : PopupMenu
{
    public delegate string FormatScore(int score);

    [SerializeField] private LeaderboardUIElement leaderBoardElementPrefab;
    [SerializeField] private AchievementUIElement achievementElementPrefab;
    [SerializeField] private GameObject leaderboardGroup;
    [SerializeField] private GameObject previousLeaderboardGroup;
    [SerializeField] private Toggle achievementsToggle;
    [SerializeField] private Toggle leaderboardToggle;
    [SerializeField] private Toggle previousLeaderboardToggle;
    [SerializeField] private Button googleAchievementsButton;
    [SerializeField] private RectTransform achievementsContainer;
    [SerializeField] private RectTransform leaderboardContainer;
    [SerializeField] private RectTransform previousLeaderboardContainer;
    [SerializeField] private GameObject spinner;

    public ButtonSounds buttonSound;
    /// <summary>
    /// Optional score formatter; when it is null the raw StatValue is shown.
    /// </summary>
    public AchievementsPopup.FormatScore formatScoreDelegate;

    /// <summary>
    /// Zero vector that OnDisable writes back into achievementsContainer's anchored position.
    /// </summary>
    Vector2 centeredToPlayerGlobalContainerPosition = new Vector2(0f, 0f);

    protected override void OnOpened()
    {
        List<AchievementProgress> achievementProgressList = Achievements.GetAchievementProgressList(PlayerDataManager.singletonManager);

        Debug.Log("achievementProgressList has elements " + achievementProgressList.Count);

        // Consecutive indices make CreateAchievementEntry reuse the child already at each position
        // and instantiate only when the container runs out.
        int indexForProgress = 0;
        foreach (AchievementProgress achievementlProgress in achievementProgressList)
        {
            Debug.Log("Creating new achievement entry for " + achievementlProgress.achievement);

            CreateAchievementEntry(achievementlProgress, achievementsContainer, indexForProgress);
            indexForProgress++;
        }

        googleAchievementsButton.gameObject.SetActive(Social.localUser != null && Social.localUser.authenticated);
        Debug.Log("Set googleAchievementsButton active? " + (Social.localUser != null && Social.localUser.authenticated));
    }

    public void GoToAchievementsTab()
    {
        achievementsToggle.isOn = true;
        leaderboardToggle.isOn = false;
        previousLeaderboardToggle.isOn = false;
    }

    public void ToogleLeaderboardsTab(Toggle toggle)
    {
        // The group follows the toggle. Turning it off hides the group and skips the fetch.
        leaderboardGroup.SetActive(toggle.isOn);

        if (!toggle.isOn)
        {
            return;
        }

        spinner.SetActive(true);
        PlayerDataManager.singletonManager.GetLeadeboardThisSeason(delegate(List<PlayerLeaderboardEntry> entries)
        {
            // Unity's overloaded == reports a destroyed object as null, so this drops a response
            // that arrives after the popup is destroyed.
            if (gameObject == null)
            {
                return;
            }

            // The spinner is hidden before the remaining checks, so it never stays on when the
            // response is thrown away.
            spinner.SetActive(false);

            if (!isActiveAndEnabled)
            {
                return;
            }

            // The tab may have been switched off while waiting, so a stale response is dropped.
            if (!toggle.isOn)
            {
                return;
            }

            FillInLeaderboardContainer(entries, leaderboardContainer);
        });
    }

    public void TooglePreviousLeaderboardsTab(Toggle toggle)
    {
        previousLeaderboardGroup.SetActive(toggle.isOn);

        if (!toggle.isOn)
        {
            return;
        }

        spinner.SetActive(true);
        PlayerDataManager.singletonManager.GetLeadeboardPreviousSeason(delegate(List<PlayerLeaderboardEntry> entries)
        {
            if (gameObject == null)
            {
                return;
            }

            spinner.SetActive(false);

            if (!isActiveAndEnabled)
            {
                return;
            }

            if (!toggle.isOn)
            {
                return;
            }

            FillInLeaderboardContainer(entries, previousLeaderboardContainer);
        });
    }

    /// <summary>
    /// Null entries leave the container untouched. Scored entries take indices 0, 1, 2 and so on,
    /// so skipped zero-score entries leave no gaps. Every child at or past the final count is
    /// destroyed. Example: 10 existing rows and 6 scored entries keep rows 0–5 and destroy rows
    /// 6–9.
    /// </summary>
    private void FillInLeaderboardContainer(List<PlayerLeaderboardEntry> entries, RectTransform container)
    {
 

        if (entries == null)
        {
            return;
        }

        int indexWithScore = 0;
        foreach (PlayerLeaderboardEntry playerLeaderboardEntry in entries)
        {
            //this is done so players get rank until they have score
            if (playerLeaderboardEntry.StatValue == 0)
            {
                continue;
            }

            CreateEntry(playerLeaderboardEntry, container, indexWithScore);
            indexWithScore++;
        }

        for (int i = container.childCount - 1; i >= indexWithScore; i--)
        {
            Destroy(container.GetChild(i).gameObject);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        achievementsContainer.anchoredPosition = centeredToPlayerGlobalContainerPosition;
    }

    /// <summary>
    /// Reuses the child at index when there is one. Otherwise it instantiates the prefab, parents
    /// it without keeping world position and resets its scale. Either way the row is moved to index
    /// and initialized.
    /// </summary>
    private RectTransform CreateAchievementEntry(AchievementProgress achievementProgress, Transform container, int index = -1)
    {
        AchievementUIElement cardElement = null;
        if (index == -1 || index >= container.childCount)
        {
            Debug.Log("Creating new item for " + achievementProgress.achievement);
            cardElement = UnityEngine.Object.Instantiate<AchievementUIElement>(achievementElementPrefab);
            cardElement.gameObject.SetActive(true);
            cardElement.transform.SetParent(container, false);
            cardElement.transform.localScale = Vector3.one;
        }
        else
        {
            cardElement = container.GetChild(index).GetComponent<AchievementUIElement>();
        }

        cardElement.transform.SetSiblingIndex(index);
        cardElement.Initialize(achievementProgress);
        return cardElement.GetComponent<RectTransform>();
    }

    private RectTransform CreateEntry(global::PlayFab.ClientModels.PlayerLeaderboardEntry entry, Transform container, int index = -1)
    {
        LeaderboardUIElement leaderboardElement = null;
        if (index == -1 || index >= container.childCount)
        {
            leaderboardElement = UnityEngine.Object.Instantiate<LeaderboardUIElement>(leaderBoardElementPrefab);
            leaderboardElement.gameObject.SetActive(true);
            leaderboardElement.transform.SetParent(container, false);
            leaderboardElement.transform.localScale = Vector3.one;
        }
        else
        {
            leaderboardElement = container.GetChild(index).GetComponent<LeaderboardUIElement>();
        }

        leaderboardElement.transform.SetSiblingIndex(index);

        string score = entry.StatValue.ToString();
        if (formatScoreDelegate != null)
        {
            score = formatScoreDelegate(entry.StatValue);
        }
        // Position plus one is passed as the shown rank. The last argument is true only for the
        // local player's PlayFabId.
        leaderboardElement.Initialize(
            entry.DisplayName,
            entry.Position + 1,
            score,
            entry.PlayFabId == PlayerDataManager.singletonManager.playFabId
        );

        return leaderboardElement.GetComponent<RectTransform>();
    }


    /// <summary>
    /// Re-initializes the first row whose stored achievement matches; if none matches, nothing
    /// changes. The rows must already exist from OnOpened.
    /// </summary>
    public void UpdateAchievement(AchievementProgress achievementProgress)
    {
        Debug.Log("UpdateAchievement " + achievementProgress.achievement + ", newRank " + achievementProgress.currentRank);

        for (int i = 0; i < achievementsContainer.childCount; i++)
        {
            AchievementUIElement achievementElement = achievementsContainer.GetChild(i).GetComponent<AchievementUIElement>();
            if (achievementElement.SavedAchievement() == achievementProgress.achievement)
            {
                Debug.Log("Found achievement item");
                achievementElement.Initialize(achievementProgress);
                break;
            }
        }
    }

    /// <summary>
    /// Plays only when both the inherited audioSource and the looked-up SoundAsset are present.
    /// </summary>
    public void PlayButtonSound()
    {
        SoundAsset buttonSoundAsset = GameStaticData.GetStaticSound(buttonSound);
        if (audioSource != null && buttonSoundAsset != null)
        {
            audioSource.PlayOneShot(buttonSoundAsset.clip, buttonSoundAsset.volume);
        }
    }
}
