/*
 * Shows one mine slot. Null data gives a locked, unselectable slot. Otherwise the slot shows the
 * reward and duration, can be selected only while no mine is running, and is highlighted if it
 * holds the running mine. MineData exposes the shown mine for MineManager.DigMine.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MineSlot : MonoBehaviour
{
    public GameObject lockImage;
    public GameObject unlockedGroup;
    public GameObject activeImage;

    public TMP_Text rewardText;
    public TMP_Text timeText;

    public Toggle toggle;

    private OnlineMineData mineData;

    public OnlineMineData MineData => mineData;

    public void DisplayMine(OnlineMineData mineData, OnlineMineData currentMine)
    {
        this.mineData = mineData;

        if (mineData == null)
        {
            lockImage.SetActive(true);
            unlockedGroup.SetActive(false);
            toggle.interactable = false;
        }
        else
        {
            lockImage.SetActive(false);
            unlockedGroup.SetActive(true);
            mineData.UpdateCounter();
            ShowText(mineData, false);
            toggle.interactable = currentMine == null;
            activeImage.SetActive(mineData == currentMine);
            
        }
    }


    private void ShowText(OnlineMineData mineData, bool activeMine)
    {
        rewardText.text = (mineData.mineData.reward).ToString();
        // Times are taken as minutes: 45 shows "45m", and 100 becomes 1.67 hours and rounds to
        // "2h".
        string remainingTime =
            mineData.mineData.time >= 60
                ? Mathf.RoundToInt(mineData.mineData.time / 60f) + "h"
                : mineData.mineData.time + "m";
        timeText.text = remainingTime;
    }
}
