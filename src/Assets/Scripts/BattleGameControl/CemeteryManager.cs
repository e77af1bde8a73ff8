/*
 * Records the battle history and shows it in two ways. The first is a list of BattleActions capped
 * at globalVars.maxActionsInCemetery, which DisplayCemeteryActions shows all at once through
 * CemeteryActionManager panels. The second is a list of CemeteryActions capped at the number of
 * slider slots, shown one at a time while a slider is held through the central, upper and lower
 * CemeteryGroups. Each added action also pushes a thumbnail onto the slider stack through the
 * AddCemeteryCardSprite coroutine. Update closes a held slider view once the mouse button is up.
 * The lists are created in Start, so the add and display methods need Start to have run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CemeteryManager : MonoBehaviour {
    public BattleManager manager;
    public CemeteryActionManager[] cemeteryActions;
    /// <summary>
    /// Oldest action at index 0, newest at the end; AddActionToCemetery trims from the front.
    /// </summary>
    List<BattleAction> cemeteryActionList;
    /// <summary>
    /// Cards moved into the cemetery, in arrival order; its Count is passed to SetAsCemetery.
    /// </summary>
    public List<CardScript> cemeteryCardList { get; private set; }

    public CemeterySlider[] cemeteryCardImages;
    public float moveTime;
    private bool animFlag;
    public Shade cemeteryShade;

    public GameObject cemeteryGroup;
    public CemeteryGroup centralCemetery;
    public CemeteryGroup upperCemetery;
    public CemeteryGroup lowerCemetery;
    /// <summary>
    /// Oldest at index 0, newest at the end. Its length never exceeds cemeteryCardImages.Length, so
    /// each entry matches one slider slot.
    /// </summary>
    List<CemeteryAction> newCemeteryActionList;
    /// <summary>
    /// Slider index currently shown; ReleaseCemeterySlider ignores releases from any other slider.
    /// </summary>
    int cemeterySliderActionDisplayed;

    bool displayingCemeteryActionsFlag;
    /// <summary>
    /// Resting position of each slider slot, recorded in Start and used as the target when the
    /// slots are shifted.
    /// </summary>
    Vector2[] originalCemeteryCardPos;
    /// <summary>
    /// Distance between slots 0 and 1. For example, with y values of 4 and 3 it is 1, and each new
    /// entry moves every slot by that amount.
    /// </summary>
    float yMovement;

    /// <summary>
    /// The panels, sliders and groups all start hidden. The slider positions are captured before
    /// anything moves them.
    /// </summary>
    void Start() {
        cemeteryActionList = new List<BattleAction>();
        cemeteryCardList = new List<CardScript>();
        originalCemeteryCardPos = new Vector2[cemeteryCardImages.Length];

        for (int i = 0; i < cemeteryActions.Length; i++) {
            cemeteryActions[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < cemeteryCardImages.Length; i++) {
            cemeteryCardImages[i].gameObject.SetActive(false);
            originalCemeteryCardPos[i] = cemeteryCardImages[i].transform.position;
        }
        // This needs at least two slider images.
        yMovement = originalCemeteryCardPos[0].y - originalCemeteryCardPos[1].y;

        newCemeteryActionList = new List<CemeteryAction>();
        centralCemetery.gameObject.SetActive(false);
        upperCemetery.gameObject.SetActive(false);
        lowerCemetery.gameObject.SetActive(false);
    }

    /// <summary>
    /// Slider 0 holds the newest action, so the list index is counted back from the end. With 5
    /// actions, slider 0 maps to index 4 and slider 2 maps to index 2.
    /// </summary>
    public void ClickCemeterySlider(int sliderIndex) {
        if (!manager.CanShowCemetery()) return;
        if (newCemeteryActionList.Count == 0) return;

        if (cemeteryShade != null)
            cemeteryShade.SwitchShade(true, false);

        cemeterySliderActionDisplayed = sliderIndex;
        int actionToDisplayIndex = newCemeteryActionList.Count-1-sliderIndex;
        
        if (actionToDisplayIndex >= 0 && actionToDisplayIndex < newCemeteryActionList.Count) {
            // Moves the whole group level with the pressed slider, keeping its x position.
            cemeteryGroup.transform.position = new Vector2(cemeteryGroup.transform.position.x, cemeteryCardImages[sliderIndex].transform.position.y);

            centralCemetery.DisplayAction(newCemeteryActionList[actionToDisplayIndex]);
            centralCemetery.gameObject.SetActive(true);
            // The upper group shows the next newer action. Index +1 is in range whenever
            // sliderIndex > 0, because the index is then at most Count-2.
            if (sliderIndex > 0) {
                upperCemetery.DisplayAction(newCemeteryActionList[actionToDisplayIndex + 1]);
                upperCemetery.gameObject.SetActive(true);
            }
            else {
                upperCemetery.gameObject.SetActive(false);
            }
            // The lower group shows the next older action, if one exists. With 5 actions and
            // slider 2, it shows index 1 while the upper group shows index 3.
            if (actionToDisplayIndex > 0) {
                lowerCemetery.DisplayAction(newCemeteryActionList[actionToDisplayIndex - 1]);
                lowerCemetery.gameObject.SetActive(true);
            }
            else {
                lowerCemetery.gameObject.SetActive(false);
            }

        }
        else {
            Debug.LogError("Trying to show cemetery action on sliderIndex" + sliderIndex + ", which doesn't exist; newCemeteryActionList.Count = " + newCemeteryActionList.Count);
        }

    }

    public void ReleaseCemeterySlider(int sliderIndex) {
        if (sliderIndex != cemeterySliderActionDisplayed) return;

        centralCemetery.gameObject.SetActive(false);
        upperCemetery.gameObject.SetActive(false);
        lowerCemetery.gameObject.SetActive(false);
        if (cemeteryShade != null)
            cemeteryShade.SwitchShade(false, false);
    }

    /// <summary>
    /// The card is reparented under this object. SetAsCemetery gets the list size after the add, so
    /// the first card in receives 1.
    /// </summary>
    public void AddCardToCemetery(CardScript card) {
        cemeteryCardList.Add(card);
        card.transform.parent = transform;
        card.SetAsCemetery(GetCemeterySize());
    }

    /// <summary>
    /// A card that isn't in the list is only logged, and the list is left unchanged.
    /// </summary>
    public void RemoveFromCemeteryList(CardScript card) {
        if (cemeteryCardList.Contains(card)) {
            cemeteryCardList.Remove(card);
        }
        else {
            Debug.LogError("Can't find card in cemetery that needs to be removed " + card.cardName);
        }
    }

    int GetCemeterySize() {
        return cemeteryCardList.Count;
    }

    /// <summary>
    /// Any excess is logged first. The loop then drops the oldest entries until there is room, so
    /// with a cap of 4 and 4 entries, index 0 is removed before the add and the count stays 4.
    /// </summary>
    public void AddActionToCemetery(BattleAction newAction) {
        if (cemeteryActionList.Count > manager.globalVars.maxActionsInCemetery)
            Debug.LogError("Somehow the cemeteryActionList has ended up with " + cemeteryActionList.Count + " when its max is " + manager.globalVars.maxActionsInCemetery);

        while (cemeteryActionList.Count >= manager.globalVars.maxActionsInCemetery) {
            cemeteryActionList.RemoveAt(0);
        }
        cemeteryActionList.Add(newAction);
        Debug.Log("###### Added action " + newAction.actionType.ToString() + " to cemetery, which now has " + cemeteryActionList.Count+" items");

        // A card without its own cemetery sprite shows the nonAvailableCemeteryCard sprite. Played
        // cards get the new-card frame, and all other actions get the action frame.
        Sprite cemeteryCardSprite = newAction.actingCard.rawCardData.cemeterySprite == null ?
                                     manager.cardSprites.nonAvailableCemeteryCard : newAction.actingCard.rawCardData.cemeterySprite;
        Sprite sliderFrame = newAction.actionType == BattleActionType.playCardFromHand ?
                                     manager.cardSprites.cemeteryNewCardSliderFrame : manager.cardSprites.cemeteryActionSliderFrame;
        StartCoroutine(AddCemeteryCardSprite(cemeteryCardSprite, sliderFrame, newAction.actingCard.isPlayer));
    }

    /// <summary>
    /// This mirrors AddActionToCemetery, but the cap here is the number of slider slots, so every
    /// stored action has a thumbnail.
    /// </summary>
    public void AddNewActionToCemetery(CemeteryAction newAction) {
        if (newCemeteryActionList.Count > cemeteryCardImages.Length)
            Debug.LogError("Somehow the cemeteryActionList has ended up with " + newCemeteryActionList.Count + " when its max is " + cemeteryCardImages.Length);

        while (newCemeteryActionList.Count >= cemeteryCardImages.Length) {
            newCemeteryActionList.RemoveAt(0);
        }
        newCemeteryActionList.Add(newAction);

        Sprite cemeteryCardSprite = newAction.actingCard.cemeterySprite == null ?
                                     manager.cardSprites.nonAvailableCemeteryCard : newAction.actingCard.cemeterySprite;
        Sprite sliderFrame = newAction.actionType == CemeteryActionType.playCard ?
                                     manager.cardSprites.cemeteryNewCardSliderFrame : manager.cardSprites.cemeteryActionSliderFrame;
        StartCoroutine(AddCemeteryCardSprite(cemeteryCardSprite, sliderFrame, newAction.actingCardIsPlayer));
    }

    /// <summary>
    /// Opening needs at least one recorded action and takes effect only while the view is closed;
    /// closing takes effect only while it is open. Repeated calls with the same value therefore do
    /// nothing. The shade switches together with the panels.
    /// </summary>
    public void DisplayCemeteryActions(bool displayY) {
        Debug.Log("Calling DisplayCemetery " + displayY.ToString() + " with recorded actions: " + cemeteryActionList.Count);
        if (displayY && !displayingCemeteryActionsFlag && cemeteryActionList.Count>0) {
            displayingCemeteryActionsFlag = true;
            // Panel 0 always shows the newest action and higher panels show older ones. With 3
            // actions, panel 2 gets index 0, panel 1 gets index 1 and panel 0 gets index 2. Unused
            // panels are hidden.
            switch (cemeteryActionList.Count) {
                case 1:
                    cemeteryActions[0].DisplayAction(cemeteryActionList[0]);
                    cemeteryActions[0].gameObject.SetActive(true);
                    cemeteryActions[1].gameObject.SetActive(false); 
                    cemeteryActions[2].gameObject.SetActive(false);
                    cemeteryActions[3].gameObject.SetActive(false);  
                break;

                case 2:
                    cemeteryActions[1].DisplayAction(cemeteryActionList[0]);
                    cemeteryActions[1].gameObject.SetActive(true);

                    cemeteryActions[0].DisplayAction(cemeteryActionList[1]);
                    cemeteryActions[0].gameObject.SetActive(true);

                    cemeteryActions[2].gameObject.SetActive(false);
                    cemeteryActions[3].gameObject.SetActive(false); 
                break;

                case 3:
                    cemeteryActions[2].DisplayAction(cemeteryActionList[0]);
                    cemeteryActions[2].gameObject.SetActive(true);

                    cemeteryActions[1].DisplayAction(cemeteryActionList[1]);
                    cemeteryActions[1].gameObject.SetActive(true);

                    cemeteryActions[0].DisplayAction(cemeteryActionList[2]);
                    cemeteryActions[0].gameObject.SetActive(true);

                    cemeteryActions[3].gameObject.SetActive(false); 
                break;
                case 4:
                    cemeteryActions[3].DisplayAction(cemeteryActionList[0]);
                    cemeteryActions[3].gameObject.SetActive(true);

                    cemeteryActions[2].DisplayAction(cemeteryActionList[1]);
                    cemeteryActions[2].gameObject.SetActive(true);

                    cemeteryActions[1].DisplayAction(cemeteryActionList[2]);
                    cemeteryActions[1].gameObject.SetActive(true);

                    cemeteryActions[0].DisplayAction(cemeteryActionList[3]);
                    cemeteryActions[0].gameObject.SetActive(true);
                break;
            }

            manager.shade.SwitchShade(true, true); 
        }

        if (!displayY && displayingCemeteryActionsFlag) {
            displayingCemeteryActionsFlag = false;
            for (int i = 0; i < cemeteryActions.Length; i++) {
                cemeteryActions[i].gameObject.SetActive(false);
            }
            manager.shade.SwitchShade(false, true);
        }
    }

    /// <summary>
    /// Slides every slot down by yMovement and waits until the last slot's tween finishes;
    /// FinishedAnim then clears animFlag. Next it copies each slot's sprites and colour from the
    /// slot above it and snaps all slots back to their resting positions. Finally it drops the new
    /// thumbnail into slot 0 from above.
    /// </summary>
    IEnumerator AddCemeteryCardSprite(Sprite newCardSprite, Sprite sliderFrameSprite, bool isPlayer) {
        animFlag = true;
        for (int i = 0; i < (cemeteryCardImages.Length-1); i++) {
            // Only the last slot's tween carries the OnComplete callback. The others share the
            // same duration, so they finish together with it.
            cemeteryCardImages[i].transform.DOMoveY(originalCemeteryCardPos[i].y - yMovement, moveTime).SetEase(Ease.OutCirc);
        }
        cemeteryCardImages[cemeteryCardImages.Length-1].transform.DOMoveY(originalCemeteryCardPos[cemeteryCardImages.Length-1].y - yMovement, moveTime).SetEase(Ease.OutCirc).OnComplete(FinishedAnim);
        while(animFlag) {
            yield return new WaitForSeconds(0.1f);
        }

        // The loop runs from the bottom up, so each copy reads slot i-1 before that slot is
        // overwritten. A hidden slot copies nothing but still has its position reset.
        for(int i=cemeteryCardImages.Length-1; i>=1; i--) {
            if (cemeteryCardImages[i - 1].gameObject.activeSelf) {
                cemeteryCardImages[i].cemeteryCardImage.sprite = cemeteryCardImages[i - 1].cemeteryCardImage.sprite;
                cemeteryCardImages[i].cemeterySliderFrame.sprite = cemeteryCardImages[i - 1].cemeterySliderFrame.sprite;
                cemeteryCardImages[i].cemeterySliderFrame.color = cemeteryCardImages[i - 1].cemeterySliderFrame.color;
                cemeteryCardImages[i].gameObject.SetActive(true);
            }
            cemeteryCardImages[i].transform.position = originalCemeteryCardPos[i];
        }

        // Slot 0 restarts 1.5 slot-heights past its resting place and then tweens back. With a
        // rest y of 4 and a yMovement of 1, it starts at 5.5.
        cemeteryCardImages[0].transform.position = new Vector2(originalCemeteryCardPos[0].x, originalCemeteryCardPos[0].y + 1.5f*yMovement);
        cemeteryCardImages[0].cemeteryCardImage.sprite = newCardSprite;
        cemeteryCardImages[0].cemeterySliderFrame.sprite = sliderFrameSprite;
        cemeteryCardImages[0].cemeterySliderFrame.color = isPlayer ? manager.cardSprites.cemeteryFriendlyColor : manager.cardSprites.cemeteryEnemyColor;
        cemeteryCardImages[0].gameObject.SetActive(true);
        cemeteryCardImages[0].transform.DOMoveY(originalCemeteryCardPos[0].y, moveTime).SetEase(Ease.OutCubic);
    }

    void FinishedAnim() {
        animFlag = false;
    }

    /// <summary>
    /// Lifting the mouse button anywhere closes the slider view that is showing.
    /// </summary>
    void Update() {
        if(!Input.GetMouseButton(0) && centralCemetery.gameObject.activeSelf) {
            ReleaseCemeterySlider(cemeterySliderActionDisplayed);
        }
    }
}
