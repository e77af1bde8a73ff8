/*
 * Runs a paged strip of army icons. DisplayArmyList stores the full list and jumps to the first
 * page. Each page redraw fills every slot from currentPage * slotCount onward and turns slots past
 * the end of the list into inert placeholders. A click on a live slot sends its slot index to its
 * target. ClickArmy turns that index back into a position in the full list and passes the army to
 * the album manager.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One clickable slot. When pressedState is true it acts as an empty slot: the icon is hidden and
/// all three mouse handlers return at once, so the pressed highlight never shows and nothing is
/// sent.
/// </summary>
public class ArmyListItem : MonoBehaviour
{
	public SpriteRenderer armyIcon;
	public SpriteRenderer iconBg;
	public SpriteRenderer pressedSprite;

	public GameObject target;
	/// <summary>
	/// The argument for the message sent on click. It is read as a slot index when the receiver
	/// maps it onto a page.
	/// </summary>
	public int param;
	public string message = "OnClick";

	private bool _pressedState = false;
	public bool pressedState
	{
		get
		{
			return _pressedState;
		}

		set
		{
			_pressedState = value;
			armyIcon.gameObject.SetActive(!_pressedState);
		}
	}

	private void Start()
	{
		// don't show this when the item starts
		pressedSprite.gameObject.SetActive(false);
	}

	public void OnMouseDown()
	{
		if (pressedState)
		{
			return;
		}

		pressedSprite.gameObject.SetActive(true);
	}

	public void OnMouseUpAsButton()
	{
		// not a valid item (end of list)
		if (pressedState)
		{
			return;
		}

		Debug.Log("I'm clicked!: " + message);
		pressedSprite.gameObject.SetActive(false);
		if (target)
		{
			// DontRequireReceiver means a target with no method of this name ignores the click
			// instead of logging an error.
			target.SendMessage(this.message, param, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnMouseExit()
	{
		if (pressedState)
		{
			return;
		}

		pressedSprite.gameObject.SetActive(false);
	}
}

public class ArmyListManager : MonoBehaviour
{
	public CardsMenuManager manager;
	public CardAlbumManager albumManager;
	public ArmyListItem[] armySlots;
	public GameObject nextButton;
	public GameObject previousButton;

	private List<CardArmy> fullArmyList;
	private int numberOfPages;
	private int currentPage;

	public void DisplayArmyList(List<CardArmy> fullArmyList)
	{
		this.fullArmyList = fullArmyList;
		// Rounds up so a partial last page still counts. For example, 10 armies in 4 slots gives
		// ceil(2.5) = 3 pages. An empty list gives 0 pages, and both navigation buttons then stay
		// hidden.
		this.numberOfPages = Mathf.CeilToInt((float)fullArmyList.Count / (float)armySlots.Length);
		this.currentPage = 0;
		UpdateArmiesDisplayed();
	}

	public void ClickNextPage()
	{
		this.currentPage += 1;
		UpdateArmiesDisplayed();
	}

	public void ClickPreviousPage()
	{
		this.currentPage -= 1;
		UpdateArmiesDisplayed();
	}

	public void ClickArmy(int clickedArmy)
	{
		// The slot index is turned into a list position. On page 1 with 4 slots, slot 2 maps to
		// army 6.
		Debug.Log("Chosen army " + this.fullArmyList[this.currentPage * this.armySlots.Length + clickedArmy].ToString());
		albumManager.ClickArmy(this.fullArmyList[this.currentPage * this.armySlots.Length + clickedArmy]);
	}

	private void UpdateArmiesDisplayed()
	{
		int armyIndex = this.currentPage * armySlots.Length;
		for (int i = 0; i < this.armySlots.Length; ++i)
		{
			// On the last of 3 pages with 4 slots and 10 armies, slots 0 and 1 show armies 8 and
			// 9. Slots 2 and 3 fall to the else branch.
			if (armyIndex < this.fullArmyList.Count)
			{
				armySlots[i].armyIcon.sprite = this.manager.cardSprites.GetArmyIconSprite(this.fullArmyList[armyIndex]);
				armySlots[i].iconBg.color = this.manager.cardSprites.GetCardColor(this.fullArmyList[armyIndex]);
				armySlots[i].pressedState = false;
			}
			else
			{
				armySlots[i].iconBg.color = this.manager.cardSprites.GetCardColor(CardArmy.Neutral);
				// This hides the icon and makes the slot ignore clicks, so the index in ClickArmy
				// only ever points inside the list.
				armySlots[i].pressedState = true;
			}
			armyIndex += 1;
		}
		UpdateNavigationButtons();
	}

	private void UpdateNavigationButtons()
	{
		// Next shows only while a later page exists, and Previous shows only past page 0. This is
		// what keeps currentPage within 0..numberOfPages-1.
		nextButton.SetActive(this.currentPage < this.numberOfPages - 1);
		previousButton.SetActive(this.currentPage > 0);
	}
}
