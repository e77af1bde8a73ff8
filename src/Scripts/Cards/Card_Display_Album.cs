/*
 * Drives one card in the collection album on top of the shared card display. It records how many
 * copies are owned and shows an extra frame when there are two or more. It shows an in-deck count
 * plaque and can fade every visual part to one alpha. Mouse handlers light the card on press and
 * open the manager's large view on a plain click. A drag on an owned card instead asks the manager
 * to start a library drag, and the returned flag then blocks the large view.
 */
using TMPro;
using UnityEngine;

public class AlbumCard : BasicCardScript
{
	public CardsMenuManager manager;
	public SpriteRenderer multiCopies;
	public SpriteRenderer inDeckPlaque;
	public TextMeshPro inDeckText;

	/// <summary>
	/// Only SetCardCopies writes this. Other code can read the count but not change it.
	/// </summary>
	public int numCopies { get; private set; }
	
	public bool beingDraggedFlag { get; set; }

	public bool cardOwned { get; set; }

	public void SetCardCopies(int numCopies)
	{
		this.numCopies = numCopies;
		
		// The extra frame reuses the card's own frame sprite so it matches the card's rarity or
		// army look.
		multiCopies.sprite = this.cardFrame.sprite;
		multiCopies.gameObject.SetActive(numCopies >= 2);
		// Setting copies also clears any press highlight left over from earlier use of this card
		// object.
		cardLight.gameObject.SetActive(false);
	}

	public void SetCardInDeck(int numInDeck, Material fontMat)
	{
		// The plaque and number appear only for a count above zero. The text is still updated at
		// zero, so it is current when shown again.
		inDeckPlaque.gameObject.SetActive(numInDeck > 0);
		inDeckText.gameObject.SetActive(numInDeck > 0);
		inDeckText.text = numInDeck.ToString();
		inDeckText.fontMaterial = fontMat;
	}

	/// <summary>
	/// Each renderer and text keeps its own RGB and only alpha changes. A later call with 1
	/// restores full opacity.
	/// </summary>
	public void SetCardTransparency(float newAlpha)
	{
		// Change alpha of all sprites/text so the card appears semi-transparent
		Color newColor = cardFrame.color;
		newColor.a = newAlpha;
		cardFrame.color = newColor;;
		
		newColor = racePlaque.color;
		newColor.a = newAlpha;
		racePlaque.color = newColor;
		
		newColor = healthFrameGrey.color;
		newColor.a = newAlpha;
		healthFrameGrey.color = newColor;
		
		newColor = attackFrameGrey.color;
		newColor.a = newAlpha;
		attackFrameGrey.color = newColor;
		
		newColor = cardImage.color;
		newColor.a = newAlpha;
		cardImage.color = newColor;
		
		newColor = costText.color;
		newColor.a = newAlpha;
		costText.color = newColor;
		
		newColor = nameText.color;
		newColor.a = newAlpha;
		nameText.color = newColor;
		
		newColor = descText.color;
		newColor.a = newAlpha;
		descText.color = newColor;
		
		newColor = attackText.color;
		newColor.a = newAlpha;
		attackText.color = newColor;
		
		newColor = healthText.color;
		newColor.a = newAlpha;
		healthText.color = newColor;
		
		newColor = raceText.color;
		newColor.a = newAlpha;
		raceText.color = newColor;


		// add Rarity and Era
		newColor = rarityIcon.color;
		newColor.a = newAlpha;
		rarityIcon.color = newColor;

		// add Rarity and Era
		newColor = eraIcon.color;
		newColor.a = newAlpha;
		eraIcon.color = newColor;
	}

	private void OnMouseDown() 
	{
		if (cardLight != null)
		{
			cardLight.gameObject.SetActive(true);
		}

		Debug.Log("OnMouseDown on " + this.rawCardData.cardName);
		// The manager is told on every press, before it is known whether the press becomes a click
		// or a drag.
		manager.ClickedListItem();
	}

	// Check for being dragged and don't show the BigDisplay
	private void OnMouseUpAsButton()
	{
		if (rawCardData == null)
		{
			return;
		}

		// A drag that the manager accepted sets this flag, so releasing after a drag does not open
		// the big display. This class never sets it back to false; that has to happen through the
		// public setter.
		if (!this.beingDraggedFlag)
		{
			manager.BigDisplayCard(this);
		}

		if (cardLight != null)
		{
			cardLight.gameObject.SetActive(false);
		}
	}

	private void OnMouseExit()
	{
		if (cardLight != null)
		{
			cardLight.gameObject.SetActive(false);
		}
	}

	private void OnMouseDrag()
	{
		// Unowned cards cannot be dragged. The check of the flag stops the manager being called
		// again on every frame of the same drag.
		if (!this.beingDraggedFlag && cardOwned)
		{
			beingDraggedFlag = manager.DraggingLibraryCard(this);

			if (beingDraggedFlag)
			{
				Debug.Log("Calling DraggingLibraryCard by " + this.rawCardData.cardName);
			}
		}
	}
}
