/*
 * Lays out a row of StageTrackerSlot icons for an event's stages. When stages outnumber slots it
 * scrolls a window over them, and it marks past stages as finished or failed and the current stage
 * as current. The first slot's local position is captured on the first call and reused as the
 * origin for every layout. A ClosedDeck event with no attempts left, or already past its last
 * stage, shows a single special-prize icon instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StageTracker : MonoBehaviour
{
	public List<StageTrackerSlot> stageSlots;

	public float totalOffset;

	private Vector2 initialPosition;

	private bool initialPositionSetFlag;

	public void DisplayStageTracker (DisplayedEvent eventData, bool matchWonAnim, MenuTimedEvents manager) {
		if (!initialPositionSetFlag) {
			initialPosition = stageSlots [0].transform.localPosition;

			initialPositionSetFlag = true;
		}

		// Skipped while a win animation plays, so the won stage is still shown before the
		// prize-only view.
		if (eventData.eventMainData.GetEventType () == TimedEventType.ClosedDeck && (!matchWonAnim)) {
			if ((eventData.eventPlayerData.AttemptsLeft == 0) || (eventData.eventPlayerData.CurrentStage == eventData.eventMainData.stageData.Count)) {
				Debug.Log ("ClosedDeck event completed. AttemptsLeft " + eventData.eventPlayerData.AttemptsLeft + ", CurrentStage" + eventData.eventPlayerData.CurrentStage);

				//ignore all stages displayed here
				DisplaySinglePrizeStage (manager);

				return;
			}
		}

		int index = 0;
		int numAvailableStages = eventData.eventMainData.stageData.Count - 1;//minus 1 because of the boss
		// During the win animation, the index stays one back so the stage just won still shows as
		// current.
		int stageIndex = matchWonAnim ? eventData.eventPlayerData.CurrentStage - 1 : eventData.eventPlayerData.CurrentStage;

		if (numAvailableStages > (stageSlots.Count - 1)) {
			int stageDiff = Mathf.Max (0, stageIndex - 2);

			// With 8 stages (7 regular), 5 slots and stageIndex 5, stageDiff is 3 and the cap is 7
			// - 5 + 1 = 3, so index is 3 and the window covers stages 3 to 7.
			index = Mathf.Min (stageDiff, numAvailableStages - stageSlots.Count + 1);
		}

		float numDisplayedStages = Mathf.Min (numAvailableStages, stageSlots.Count - 1);

		// Spacing divides totalOffset evenly, so totalOffset 8 with 4 displayed stages gives 2 per
		// slot.
		float statusOffset = (numDisplayedStages > 0) ? totalOffset / numDisplayedStages : 0f;

		int initialOrder = stageSlots [0].stageSprite.sortingOrder;

		Vector2 currentInitialPos = initialPosition;

		if (numAvailableStages == 0) {
			// With only the boss stage, the single icon is centered at half of totalOffset.
			currentInitialPos = new Vector2 (currentInitialPos.x + (totalOffset / 2f), currentInitialPos.y);
		}

		if (numAvailableStages == 1) {
			float centeringOffset = 1f;
			currentInitialPos = new Vector2 (currentInitialPos.x + centeringOffset, currentInitialPos.y);

			// With one regular stage and totalOffset 8, the spacing becomes 8 - 2 = 6 from x + 1,
			// which places the icons at +1 and +7 inside the 0 to 8 span.
			statusOffset -= 2f * centeringOffset;
		}

		for (int i = 0; i < stageSlots.Count; i++) {
			int stageToDisplay = index + i;

			stageSlots [i].stageStatusSprite.gameObject.SetActive (false);

			// Once the window has scrolled (index > 0), slot 0 is hidden. In the example above,
			// slots 1 to 4 show stages 4 to 7.
			bool shouldDisplayStage = (stageToDisplay <= numAvailableStages) && ((i > 0) || (index == 0));
			// The last slot appears only when it lands exactly on the boss stage, which happens
			// once index reaches its cap.
			if ((i == (stageSlots.Count - 1)) && (stageToDisplay < numAvailableStages)) {
				shouldDisplayStage = false;
			}

			stageSlots [i].gameObject.SetActive (shouldDisplayStage);

			if (shouldDisplayStage) {
				stageSlots [i].stageSprite.sprite = manager.eventSprites.GetStageSprite (eventData.eventMainData.stageData [stageToDisplay].GetStageType ());

				if (stageToDisplay < stageIndex) {
					// StagesLost may be null, in which case every past stage counts as finished.
					if ((eventData.eventPlayerData.StagesLost != null) && eventData.eventPlayerData.StagesLost.Contains (stageToDisplay)) {
						stageSlots [i].stageStatusSprite.sprite = manager.eventSprites.stageFailedSprite;
					} else {
						stageSlots [i].stageStatusSprite.sprite = manager.eventSprites.stageFinishedSprite;
					}

					stageSlots [i].stageStatusSprite.gameObject.SetActive (true);
				}

				if (stageToDisplay == stageIndex) {
					stageSlots [i].stageStatusSprite.sprite = manager.eventSprites.stageCurrentSprite;
					stageSlots [i].stageStatusSprite.gameObject.SetActive (true);
				}

				// Later slots draw above earlier ones, and each status overlay draws one order
				// above its stage sprite.
				stageSlots [i].stageSprite.sortingOrder = initialOrder + i;
				stageSlots [i].stageStatusSprite.sortingOrder = initialOrder + 1 + i;

				stageSlots [i].transform.localPosition = new Vector3 (currentInitialPos.x + i * statusOffset, currentInitialPos.y, 0f);
			}
		}
	}

	private void DisplaySinglePrizeStage (MenuTimedEvents manager) {
		// Relies on initialPosition, which DisplayStageTracker sets before taking its early
		// return.
		stageSlots [0].transform.localPosition = new Vector2 (initialPosition.x + (totalOffset / 2f), initialPosition.y);

		stageSlots [0].stageSprite.sprite = manager.eventSprites.GetStageSprite (TimedEventStageType.SpecialPrize);
		stageSlots [0].gameObject.SetActive (true);
		stageSlots [0].stageStatusSprite.gameObject.SetActive (false);

		for (int i = 1; i < stageSlots.Count; i++) {
			stageSlots [i].gameObject.SetActive (false);
			stageSlots [i].stageStatusSprite.gameObject.SetActive (false);
		}
	}
}
