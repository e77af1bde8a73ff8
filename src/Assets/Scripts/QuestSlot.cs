/*
 * Shows one quest's description, reward and "current / target" progress. A new quest can pop in
 * with a delayed scale animation. Cancel clicks are passed back through the callback given to
 * DisplayQuest.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using TMPro;
using System;

public class QuestSlot : MonoBehaviour
{
    public GameObject questDisplay;
    public TMP_Text awardText;
    public TMP_Text descText;
    public TMP_Text progressText;
    public TMP_Text newQuestText;

    public GameObject cancelQuestButton;

    QuestProgress questProgress;

    Action<QuestProgress> cancelQuestCallback;

    /// <summary>
    /// Visibility is stored only in the button's active state; there is no separate field.
    /// </summary>
    public bool ShowCancelQuestButton { get { return cancelQuestButton.activeSelf; } set { cancelQuestButton.SetActive(value); } }

    Vector3 fullSize = Vector3.one;
    float timeToWait = 0.5f;
    float timeToShow = 0.4f;

    public void DisplayQuest(QuestProgress quest, bool showAsNew, Action<QuestProgress> cancelQuest)
    {
        questProgress = quest;
        descText.text = quest.questScript.GetLocalizedQuestDesc();
        awardText.text = quest.questScript.rewardAmount.ToString();
        // Gives text like "7 / 10" from the already computed current and target values.
        progressText.text = quest.currentValue + " / " + quest.targetValue;

        // A new quest starts at 5% scale. ShowNewQuest waits half a second and then grows it to
        // full size with an overshoot ease.
        questDisplay.transform.localScale = showAsNew ? Vector3.one * 0.05f : fullSize;

        if (showAsNew)
        {
            StartCoroutine(ShowNewQuest());
        }

        // CancelQuest invokes this callback without a null check, so the cancel button only does
        // something for slots displayed with a non-null callback.
        cancelQuestCallback = cancelQuest;
    }

    public void CancelQuest()
    {
        cancelQuestCallback(questProgress);
    }

    IEnumerator ShowNewQuest()
    {
        yield return new WaitForSeconds(timeToWait);

        questDisplay.transform.DOScale(fullSize, timeToShow).SetEase(Ease.OutBack);
    }
}
