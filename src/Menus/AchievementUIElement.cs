/*
 * Fills one achievement row from an AchievementProgress and sends its two buttons back to the
 * GameMenuManager. Initialize must run first. It stores the progress that ClickClaim, ClickGoTo
 * and SavedAchievement read, and until then that field is null. It then sets the texts and the
 * rank icons, and decides which of the claim button, go-now button, progress label and prize label
 * are visible, using the claim and completion tests in Achievements.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementUIElement : MonoBehaviour
{
    [SerializeField] private GameMenuManager manager;
    [SerializeField] private TextMeshProUGUI nameLabel;
    [SerializeField] private TextMeshProUGUI descriptionLabel;
    [SerializeField] private TextMeshProUGUI prizeLabel;
    [SerializeField] private TextMeshProUGUI progressLabel;
    [SerializeField] private Image firstRank;
    [SerializeField] private Image secondRank;
    [SerializeField] private Image thirdRank;
    [SerializeField] private Button claimButton;
    [SerializeField] private Button goNowButton;

    private AchievementProgress savedAchievement;

    public void Initialize(AchievementProgress achievementProgress)
    {
        savedAchievement = achievementProgress;

        Debug.Log("Initialize achievementProgress " + achievementProgress.achievement + ", progress " + achievementProgress.currentProgress + ", target " + achievementProgress.currentTarget + ", showProgress " + achievementProgress.showProgress);

        nameLabel.text = ScriptLocalization.Get("Achievements/" + achievementProgress.achievement.ToString() + "/name");
        // Clamps the rank so ranks 0 to 2 map to desc_0 to desc_2, and a completed achievement at
        // rank 3 reuses the desc_2 term.
        int descRank = Mathf.Min(achievementProgress.currentRank, 2);
        descriptionLabel.text = ScriptLocalization.Get("Achievements/" + achievementProgress.achievement.ToString() + "/desc_" + descRank);
        ShowRank(achievementProgress.currentRank);

        bool canClaimAchievement = Achievements.CanClaimAchievement(achievementProgress);
        bool completedAchievement = Achievements.AchievementCompleted(achievementProgress);
        claimButton.gameObject.SetActive(canClaimAchievement);
        prizeLabel.text = achievementProgress.currentGemsPrize.ToString();

        // Go-now shows only for rows with no numeric progress that are neither claimable nor
        // completed, for example Campaign at rank 0 with no campaign event done.
        goNowButton.gameObject.SetActive(!achievementProgress.showProgress && !canClaimAchievement && !completedAchievement);

        if (completedAchievement)
        {
            progressLabel.text = ScriptLocalization.Get("Achievements/CompleteLabel");
        }
        else
        {
            progressLabel.text = achievementProgress.currentProgress + " / " + achievementProgress.currentTarget;
        }
        // Example: PlayRank at rank 1 with 20 matches against a target of 50 is not claimable, so
        // "20 / 50" shows. Once it is claimable, the label hides and the claim button shows.
        progressLabel.gameObject.SetActive(!canClaimAchievement && (achievementProgress.showProgress || completedAchievement));
        prizeLabel.gameObject.SetActive(!completedAchievement);
    }

    public AvailableAchievements SavedAchievement()
    {
        return savedAchievement.achievement;
    }

    public void ClickClaim()
    {
        manager.ClaimAchievement(savedAchievement);
    }

    public void ClickGoTo()
    {
        manager.GoToAchievement(savedAchievement);
    }

    /// <summary>
    /// Lights one icon per rank reached: none at rank 0, the first at rank 1, the first two at rank
    /// 2, and all three at rank 3 or above.
    /// </summary>
    private void ShowRank(int currentRank)
    {
        if (currentRank > 0)
        {
            firstRank.enabled = true;
        }
        else
        {
            firstRank.enabled = false;
        }

        if (currentRank > 1)
        {
            secondRank.enabled = true;
        }
        else
        {
            secondRank.enabled = false;
        }

        if (currentRank > 2)
        {
            thirdRank.enabled = true;
        }
        else
        {
            thirdRank.enabled = false;
        }
    }
}
