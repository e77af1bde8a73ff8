/*
 * Shows a completed quest's localized description and its reward amount on two text labels.
 */
using UnityEngine;
using TMPro;

public class QuestCompleted : MonoBehaviour {
	public TextMeshPro awardText;
    public TextMeshPro descText;

    public void DisplayQuest(QuestProgress quest) {
        descText.text = quest.questScript.GetLocalizedQuestDesc();
        awardText.text = quest.questScript.rewardAmount.ToString();
    }
}
