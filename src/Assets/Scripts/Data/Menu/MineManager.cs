/*
 * Drives the mine screen. DisplayMines stores the mine list and the running mine, then
 * RefreshMineSlots fills the slots and switches between the instruction text and the countdown.
 * While the screen is enabled, a repeating invoke updates the countdown until the running mine
 * finishes, then shows the collect button. DigMine starts the selected mine and CollectMineReward
 * claims it through PlayerDataManager, both behind a spinning overlay that their callbacks stop.
 * currentMine is written by DisplayMines and by those callbacks, and read by the timer and the
 * slots.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MineManager : MonoBehaviour
{
    public GameMenuManager manager;

    public MineSlot[] mineSlots;
    public TMP_Text mineInstructions;
    public TMP_Text mineTimer;
    public GameObject digButton;
    public ToggleGroup toggleGroup;
    public GameObject collectButton;
    public GameObject minerImage;

    private OnlineMineData currentMine;
    private List<OnlineMineData> mines;

    public void DisplayMines(List<OnlineMineData> mines, OnlineMineData currentMine)
    {
        this.currentMine = currentMine;
        this.mines = mines;

        RefreshMineSlots();
    }

    private void RefreshMineSlots()
    {
        mineInstructions.gameObject.SetActive(true);
        // The miner picture appears only when at least one mine is listed.
        minerImage.SetActive(mines.Count > 0);
        // Display all mines
        for (int i = 0; i < mineSlots.Length; i++)
        {
            // Slots past the list get null, which MineSlot shows as locked; with 5 slots and 3
            // mines, slots 3 and 4 are locked.
            if (i < mines.Count)
            {
                mineSlots[i].DisplayMine(mines[i], currentMine);
            }
            else
            {
                mineSlots[i].DisplayMine(null, null);
            }
        }

        if (mines.Count == 0)
        {
            mineInstructions.text = ScriptLocalization.Get("MainMenu/Quests/MineIntroText");
        }

        // If a mine is active, replace mine instructions to the timer
        if (currentMine != null)
        {
            mineInstructions.gameObject.SetActive(false);
            mineTimer.gameObject.SetActive(true);
        }

        // A selected slot means the dig button is showing, so the instructions stay hidden, as in
        // OnMineSlotSelected.
        if (toggleGroup.AnyTogglesOn())
        {
            mineInstructions.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // A zero delay fills the timer text at once. OnDisable cancels the invoke so re-enabling
        // does not stack a second one.
        InvokeRepeating(nameof(UpdateCurrentMineTime), 0, 1f);
    }

    private void OnDisable()
    {
        CancelInvoke(nameof(UpdateCurrentMineTime));
    }

    private void UpdateCurrentMineTime()
    {
        if (currentMine != null)
        {
            if (currentMine.isFinished)
            {
                collectButton.SetActive(true);
                mineTimer.gameObject.SetActive(false);
                // Polling stops once the mine is finished; the collect button stays up until the
                // reward is collected.
                CancelInvoke(nameof(UpdateCurrentMineTime));
            }
            else
            {
                var remainingTime = currentMine.UpdateCounter();
                // Hours come from TotalHours, so they do not wrap at a day, while minutes and
                // seconds are the 0–59 parts; 26h 5m 9s shows as "26:05:09".
                mineTimer.text = $"Time remaining : {(Mathf.FloorToInt((float) remainingTime.TotalHours)).ToString("00")}:" +
                                 $"{remainingTime.Minutes.ToString("00")}:" +
                                 $"{remainingTime.Seconds.ToString("00")}";
            }
        }
    }

    public void OnMineSlotSelected(bool selected)
    {
        // The dig button shows whenever any slot is selected, and the instructions show exactly
        // when it is hidden.
        digButton.SetActive(toggleGroup.AnyTogglesOn());
        mineInstructions.gameObject.SetActive(!digButton.activeSelf);
    }

    public void DigMine()
    {
        manager.PlaySound(MenuSounds.NormalButton);
        manager.blockingOverlay.StartSpinning();
        // Get selected mineData
        var currentToggle = toggleGroup.ActiveToggles().GetEnumerator();
        currentToggle.MoveNext();

        var mineSlot = currentToggle.Current.GetComponent<MineSlot>();
        OnlineMineData mineData = mineSlot.MineData;

        // Call Playfab
        var playerMgr = PlayerDataManager.singletonManager;

        playerMgr.StartDigMine(mineData, delegate(PlayFabErrorCode result)
        {
            if (result != PlayFabErrorCode.Success)
            {
                // On failure only the overlay is stopped; the selection and currentMine are left
                // as they were.
                manager.blockingOverlay.StopSpinning();
                return;
            }
            manager.PlaySound(MenuSounds.StartMine);
            mineTimer.gameObject.SetActive(true);
            digButton.SetActive(false);
            currentMine = mineData;
            manager.blockingOverlay.StopSpinning();
            // Refresh counter
            CancelInvoke(nameof(UpdateCurrentMineTime));
            InvokeRepeating(nameof(UpdateCurrentMineTime), 0, 0.5f);
            // Refresh mine list
            RefreshMineSlots();
        });
    }

    public void CollectMineReward()
    {
        manager.blockingOverlay.StartSpinning();
        manager.PlaySound(MenuSounds.NormalButton);
        PlayerDataManager.singletonManager.CollectMineReward(delegate(PlayFabErrorCode result)
        {
            if (result == PlayFabErrorCode.Success)
            {
                manager.PlaySound(MenuSounds.CollectMine);
                manager.blockingOverlay.StopSpinning();
                manager.UpdateGemsCounter();
                collectButton.SetActive(false);
                // Clearing currentMine makes the slots selectable again and turns the timer tick
                // into a no-op.
                currentMine = null;
                RefreshMineSlots();
            }
            else
            {
                // When collecting fails, the mine state is fetched again.
                PlayerDataManager.singletonManager.RefreshMine(currentMine, delegate(PlayFabErrorCode refreshResult)
                {
                    manager.blockingOverlay.StopSpinning();
                    if (refreshResult == PlayFabErrorCode.Success)
                    {
                        // Polling stopped when the mine was seen as finished. Restarting it lets
                        // the countdown re-check the refreshed mine and show the collect button
                        // again if it is still finished.
                        InvokeRepeating(nameof(UpdateCurrentMineTime), 0, 1f);
                        collectButton.SetActive(false);
                        RefreshMineSlots();
                    }
                });
            }
        });
    }
}
