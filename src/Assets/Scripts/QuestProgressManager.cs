/*
 * Plays a short summary of quest progress. It places as many slots as there are quests in a row
 * centred on xBase, grows them from almost zero to full size, and holds them for timeToShow. It
 * then shrinks them again and deactivates every slot. The whole sequence runs as a coroutine
 * started by DisplayQuests.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestProgressManager : MonoBehaviour
{
    public QuestSlot[] questProgressSlots;

    public float timeToOpen;
    public float timeToShow;

    float xOffsetHalf = 175;
    float xBase = 815;

    public void DisplayQuests(List<QuestProgress> questProgressList)
    {
        StartCoroutine(DisplayQuestsRoutine(questProgressList));
    }

    IEnumerator DisplayQuestsRoutine(List<QuestProgress> questProgressList)
    {
        // Shifts the first slot left so the row is centred. With 3 quests, xStarting = 815 − 175·2
        // = 465.
        var xStarting = xBase - xOffsetHalf * (questProgressList.Count - 1);

        for (int i = 0; i < questProgressSlots.Length; i++)
        {
            // The near-zero scale is the starting point of the grow tween, and slots that are not
            // used also start from it.
            questProgressSlots[i].transform.localScale = Vector3.one * 0.001f;

            var slotTransform = questProgressSlots[i].GetComponent<RectTransform>();
            if (slotTransform != null)
            {
                // Each slot's left edge moves 350 further right, and xRight mirrors that edge
                // around xBase. For i = 0 with 3 quests, xLeft = 465 and xRight = 1630 − 465 =
                // 1165, so the slot is inset 465 from the left and 1165 from the right.
                var xLeft = xStarting + i * 2 * xOffsetHalf;
                var xRight = 2 * xBase - xLeft;
                Debug.Log("Setting slotTransform " + i + " to xLeft = " + xLeft + ", xRight = " + xRight);
                slotTransform.offsetMin = new Vector2(xLeft, slotTransform.offsetMin.y);
                slotTransform.offsetMax = new Vector2(-xRight, slotTransform.offsetMax.y);
            }


            questProgressSlots[i].gameObject.SetActive(i < questProgressList.Count);
            if (i < questProgressList.Count)
            {
                questProgressSlots[i].DisplayQuest(questProgressList[i], false, null);
                questProgressSlots[i].transform.DOScale(Vector3.one, timeToOpen);
            }
        }

        // The wait covers the opening tween plus the time the slots stay on screen.
        yield return new WaitForSeconds(timeToOpen + timeToShow);

        for (int i = 0; i < questProgressList.Count; i++)
        {
            // Each shrink tween calls HideSlots when it finishes, and HideSlots deactivates every
            // slot in the array, not only the ones shown.
            questProgressSlots[i].transform.DOScale(Vector3.one * 0.001f, timeToOpen).OnComplete(HideSlots);
        }
    }

    void HideSlots()
    {
        for (int i = 0; i < questProgressSlots.Length; i++)
        {
            questProgressSlots[i].gameObject.SetActive(false);
        }
    }
}
