/*
 * Fills a fixed row of selector slots from a list of pack boxes, hiding the unused slots and
 * switching on the selected one.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoxSelectorManager : MonoBehaviour
{
    public BoxSelector[] boxSelectorSlots;
    public CardSprites cardSprites;

    public void UpdateBoxSelectors(List<PackBoxData> boxesToShow, int boxIndex)
    {
        for (int i = 0; i < boxSelectorSlots.Length; i ++)
        {
            // A slot is shown only if a box exists for it and that box has unopened packs, and
            // slot 0 also shows with none; e.g. counts 3, 0, 2 show slots 0 and 2.
            if (i < boxesToShow.Count && (boxesToShow[i].packsUnopened > 0 || i == 0))
            {
                boxSelectorSlots[i].gameObject.SetActive(true);
                Sprite armyIconSprite = cardSprites.GetArmyIconSprite(boxesToShow[i].armyColor);
                boxSelectorSlots[i].UpdateBox(armyIconSprite, cardSprites.GetCardColor(boxesToShow[i].armyColor), boxesToShow[i].packsUnopened);
                // Only the slot whose index equals boxIndex is switched on; hidden slots keep
                // their previous state.
                boxSelectorSlots[i].switchedState = i == boxIndex;
            }
            else
            {
                boxSelectorSlots[i].gameObject.SetActive(false);
            }
        }
    }
}
