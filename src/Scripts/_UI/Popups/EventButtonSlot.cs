/*
 * Draws one event button on the events map from a DisplayedEvent: a lock overlay with the required
 * level, a time-left label for timed dungeons, a new marker, an active light and the event icon.
 * Clicks are reported to MenuTimedEvents along with the stored event.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class EventButtonSlot : MonoBehaviour {


	public MenuTimedEvents manager;
	public TextMeshPro timeLeftText;
	public TextMeshPro newEventText;
	public ClickButtonNavigationSwitchableInt switchableButton;
	public EventLocation mapLocation;
	public SpriteRenderer activeEventLight;
	public SpriteRenderer blockedEventSprite;
	public TextMeshPro blockLevelText;
	public SpriteRenderer tournamentIcon;

	private DisplayedEvent eventDisplayed;
	private bool eventLocked;

	public void DisplayTimedEvent ( DisplayedEvent timedEvent, double minsLeft, bool isEventLocked, int warlordLevel, bool chosenDungeon, bool epicModeSelected = false) {
		eventDisplayed = timedEvent;
		eventLocked = isEventLocked;
		blockedEventSprite.gameObject.SetActive(eventLocked);

		// Time is shown only for timed dungeons with a non-negative remainder; otherwise the text
		// is cleared, but the label's active state is left as it was.
		if (timedEvent.eventMainData.TimedDungeonFlag == true && minsLeft >= 0) {
			timeLeftText.text = intToStringTimeLeft (minsLeft);
			timeLeftText.gameObject.SetActive(true);
		} else {
			timeLeftText.text = string.Empty;
		}

		newEventText.gameObject.SetActive(timedEvent.eventPlayerData.AlreadySeenFlag == false && eventLocked == false);
		blockLevelText.gameObject.SetActive(eventLocked);

		if(eventLocked) {
			blockLevelText.text = warlordLevel.ToString();
		}

		switchableButton.pressedState = chosenDungeon;
		activeEventLight.gameObject.SetActive(timedEvent.IsDisplayedEventActive() || epicModeSelected == true);
		tournamentIcon.gameObject.SetActive(eventLocked==false);
		tournamentIcon.sprite = manager.eventSprites.GetEventMapIcon(timedEvent);
	}

	/// <summary>
	/// Gives whole days above 1440 minutes (capped at 999), else whole hours from 60 minutes, else
	/// whole minutes: 3000 gives 2d, 90 gives 1h, exactly 1440 gives 24h, and 59.9 gives 59m.
	/// </summary>
	private string intToStringTimeLeft ( double minsLeft ) {
		int minutesPerDay = 1440;
		if (minsLeft > minutesPerDay) {
			int days = Mathf.FloorToInt ((float)minsLeft / minutesPerDay);
			days = Mathf.Min (days, 999);
			return days + "d " + ScriptLocalization.Get ("MainMenu/Events/TimeLeft");
		} else if (minsLeft < 60) {
			return (int)minsLeft + "m " + ScriptLocalization.Get ("MainMenu/Events/TimeLeft");
		} else {
			return Mathf.FloorToInt ((float)minsLeft / 60) + "h " + ScriptLocalization.Get ("MainMenu/Events/TimeLeft");
		}
	}

	public void ClickDungeonItem ( int dungeonNum) {
		manager.ClickEventSlot (eventDisplayed);
	}
}
