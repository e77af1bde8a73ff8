/*
 * Lists the player's active quests in a fixed array of slots and handles quest cancellation.
 * DisplayQuests switches on the empty-state label and fills the slots. Each quest's progress is
 * its current raw value minus the raw value recorded when the quest was taken. Cancelling goes
 * through a confirmation popup. On confirmation a blocking overlay spins while PlayerDataManager
 * cancels the quest, and the slots are redrawn only when that succeeds.
 */
using UnityEngine;
using TMPro;
using System;

public class QuestManager : MonoBehaviour
{
    public QuestSlot[] questSlots;
    public TMP_Text noQuestsText;
    public GameMenuManager manager;

    [SerializeField]
    MessagePopup confirmationPopup;

    /// <summary>
    /// This is read through manager on every use, so manager has to be assigned before any quest is
    /// displayed.
    /// </summary>
    PlayerDataManager playerData { get { return manager.playerData; } }

    public void DisplayQuests()
    {
        noQuestsText.gameObject.SetActive(playerData.GetNumberOfActiveQuests() == 0);
        DisplayPlayerQuests(playerData);
    }

    void DisplayPlayerQuests(PlayerDataManager playerData)
    {
        for (int i = 0; i < questSlots.Length; i++)
        {
            // Slots past the number of active quests are hidden.
            if (i > GameStaticData.maxActiveQuests || i >= playerData.activeQuests.Count)
            {
                questSlots[i].gameObject.SetActive(false);
            }
            else
            {
                QuestProgress questP = new QuestProgress();

                questSlots[i].gameObject.SetActive(true);
                questP.questScript = playerData.activeQuests[i].questScript;
                // Progress counts only from when the quest began. For example, a raw value of 12
                // now against 5 at assignment shows 7.
                questP.currentValue = playerData.activeQuests[i].questScript.GetCurrentRawValue(playerData) - playerData.activeQuests[i].initialRawValue;
                questP.targetValue = playerData.activeQuests[i].questScript.targetValue;

                // CancelQuest is handed to the slot, and the slot calls it back with its own
                // QuestProgress when its cancel button is pressed.
                questSlots[i].DisplayQuest(questP, playerData.activeQuests[i].isNew, CancelQuest);
                questSlots[i].ShowCancelQuestButton = !playerData.activeQuests[i].isUnique;
                // The flag is cleared after being passed to the slot, so the grow-in animation
                // plays only the first time the quest is shown.
                playerData.activeQuests[i].isNew = false; //Set it so the quest doesn't appear as new again
            }
            // This runs for every slot, hidden ones included. A cancel button stays visible only
            // if it was already on and the player may cancel a quest at the moment.
            questSlots[i].ShowCancelQuestButton = questSlots[i].ShowCancelQuestButton && playerData.CanCancelQuest;
        }
    }

    void CancelQuest( QuestProgress questProgress)
    {
        StartCoroutine(confirmationPopup.OpenPopup());
        confirmationPopup.ShowMessage(I2.Loc.ScriptLocalization.Get("MainMenu/Quests/ReplaceQuestTip"), delegate (bool ok)
        {
            if (ok)
            {
                StartCoroutine(confirmationPopup.ClosePopup());
                manager.blockingOverlay.StartSpinning();
                playerData.CancelQuest(questProgress, delegate (bool success)
                {
                    // The overlay stops whether or not the cancellation succeeded. A failure
                    // leaves the slots as they were.
                    manager.blockingOverlay.StopSpinning();
                    if (success)
                        DisplayPlayerQuests(playerData);
                });
            }
            else
            {
                StartCoroutine(confirmationPopup.ClosePopup());
            }
        });
    }

    public bool IsConfirmationPopupOpen()
    {
        return confirmationPopup.isActiveAndEnabled;
    }

    public void CloseConfirmationPopup()
    {
        StartCoroutine(confirmationPopup.ClosePopup());
    }
}
