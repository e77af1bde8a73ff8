using UnityEngine;
using System.Collections;
using TMPro;
using I2.Loc;

public class DisplayCard : BasicCardScript {

	public float unownedAlpha;
	public TraitDefinitionDisplay cardToDisplayAbilities;

	public TextMeshPro flavorText;
	public GameObject flavorTextBg;
	public TextMeshPro artistText;

	public TextMeshPro ownedText;

	// components for the card trading options
	public TextMeshPro priceInfoText;
	public TextMeshPro sellPriceText;
	public TextMeshPro buyPriceText;

	public ClickButtonNavigationSwitchable sellButton;
	public ClickButtonNavigationSwitchable buyButton;

	public GameObject buyMinionAnim;
	public GameObject buySpellAnim;
	public GameObject sellMinionAnim;
	public GameObject sellSpellAnim;

	public GameObject priceButtonsBox;

	/// <summary>
	/// cardRarity indexes both price tables, so it must be within their bounds. This also resets
	/// the button states and fading, so it can be called again to refresh a card.
	/// </summary>
	public void DisplayFlavorText(int ownedCopies, bool allowTrading, bool craftable, bool sellable) {
		//This card is for VIEWING ONLY, it should be a copy loaded from raw cardscripts
		flavorText.text = string.IsNullOrEmpty(rawCardData.GetLocalizedFlavourText())? string.Empty : rawCardData.GetLocalizedFlavourText();
		flavorText.gameObject.SetActive(true);
		artistText.gameObject.SetActive(false);
		flavorTextBg.SetActive(true);

		ownedText.text = ScriptLocalization.Get("MenuDeck/HUD/OwnedLabel") + " " + ownedCopies;

		// display the sell and buy prices and other relevant info for the card
		sellPriceText.text = "+" + GameStaticData.cardSellValue[cardRarity];
		buyPriceText.text = "-" + GameStaticData.cardBuyValue[cardRarity];
		// Rarity 0 cards show no prices.
		sellPriceText.gameObject.SetActive(cardRarity != 0);
		buyPriceText.gameObject.SetActive(cardRarity != 0);

		// the buttons get back to their default state ( changed by OnMouseExit as well )
		sellButton.pressedState = false;
		buyButton.pressedState = false;

		// we should only display the prices if we're allowed to trade ( we're not in the middle of deck editing )
		// and if the card isn't from the promo pack
		bool buyButtonInactive = !(allowTrading && cardRarity > 0 && craftable);
		// Selling needs rarity above 0 and either craftable, or sellable with more copies than a
		// deck may hold. For example, if the deck limit is 2, a sellable card needs 3 copies.
		bool sellButtonInactive = !(allowTrading && cardRarity > 0 && (craftable || sellable && ownedCopies > GameStaticData.maxCardsCopiesInDeck));
		bool showPriceButtons = (!buyButtonInactive) || (!sellButtonInactive);
		priceButtonsBox.SetActive(showPriceButtons);
		if (showPriceButtons) {
			// the button visual state should be updated later on OnMouseExit. The following is mean to reflect the blocked states of the buttons
			sellButton.inactiveState = sellButtonInactive || ownedCopies <= GameStaticData.maxCardsCopiesInDeck;
			buyButton.inactiveState = buyButtonInactive || ownedCopies >= GameStaticData.maxCardsCopiesInDeck;
		}

		UnityEngine.Debug.Log("cardName " + cardName + " rawCardName "+rawCardData.cardName+", ownedCopies = " + ownedCopies + ", rarity = " + cardRarity + ", buyButton.inactiveState = " + buyButton.inactiveState);
		// The info text appears only when there are no price buttons. Promo rarity is checked
		// first, then the expansion, then the generic message.
		priceInfoText.gameObject.SetActive(!priceButtonsBox.activeSelf);
		// When the text is hidden, it is left unchanged.
		if (!priceInfoText.gameObject.activeSelf) {

		} else if (cardRarity == 0) {
			priceInfoText.text = ScriptLocalization.Get("MenuDeck/HUD/CantTradePromo");
		} else if (rawCardData.expansionPack != CardExpansionType.Default) {

            if (rawCardData.expansionPack == CardExpansionType.BlackSky)
            {
                priceInfoText.text = ScriptLocalization.Get("MenuDeck/HUD/CantTradeBlacksky");
            }
            else if (rawCardData.expansionPack == CardExpansionType.Kruhh1)
            {
                priceInfoText.text = ScriptLocalization.Get("MenuDeck/HUD/CantTradeKruhh1");
            }
            else if (rawCardData.expansionPack == CardExpansionType.Kruhh2)
            {
                priceInfoText.text = ScriptLocalization.Get("MenuDeck/HUD/CantTradeKruhh2");
            }
            else if (rawCardData.expansionPack == CardExpansionType.Kruhh3)
            {
                priceInfoText.text = ScriptLocalization.Get("MenuDeck/HUD/CantTradeKruhh3");
            }
            else if (rawCardData.expansionPack == CardExpansionType.Kruhh4)
            {
                priceInfoText.text = ScriptLocalization.Get("MenuDeck/HUD/CantTradeKruhh4");
            }
            else
            {
                priceInfoText.text = ScriptLocalization.Get("MenuDeck/HUD/CantTradeExpansion");
            }			
		} else {
			priceInfoText.text = ScriptLocalization.Get("MenuDeck/HUD/CantBeSoldMsg");
		}

		//Fade the card out if it is unowned.
		SupportMethods.SetSpriteAlpha(cardImage, ownedCopies > 0 ? 1f : unownedAlpha);
		SupportMethods.SetSpriteAlpha(cardFrame, ownedCopies > 0 ? 1f : unownedAlpha);
		SupportMethods.SetSpriteAlpha(cardFrameOver, ownedCopies > 0 ? 1f : unownedAlpha);
		// The stat frames fade to half of unownedAlpha, which is lighter than the rest of the
		// card.
		SupportMethods.SetSpriteAlpha(healthFrameGrey, ownedCopies > 0 ? 1f : unownedAlpha / 2f);
		SupportMethods.SetSpriteAlpha(attackFrameGrey, ownedCopies > 0 ? 1f : unownedAlpha / 2f);
		SupportMethods.SetSpriteAlpha(racePlaque, ownedCopies > 0 ? 1f : unownedAlpha);


		cardToDisplayAbilities.DisplayRawCardAbilities(rawCardData);
	}

	/// <summary>
	/// Every non-minion type uses the spell animation.
	/// </summary>
	public void PlayCardSellAnim(CardTypeOptions cardType) {
		if (cardType == CardTypeOptions.minion) {
			Instantiate(sellMinionAnim, transform.position, Quaternion.identity);
		} else {
			Instantiate(sellSpellAnim, transform.position, Quaternion.identity);
		}
	}
	public IEnumerator PlayCardBuyAnim(CardTypeOptions cardType, int ownedCopies, bool allowCrafting, bool craftable, bool sellable) {

		if (cardType == CardTypeOptions.minion) {
			Instantiate(buyMinionAnim, transform.position, Quaternion.identity);
		} else {
			Instantiate(buySpellAnim, transform.position, Quaternion.identity);
		}
		// The refreshed display waits until the 2-second animation ends. allowCrafting is passed
		// as allowTrading.
		yield return new WaitForSeconds(2f);
		// we call the function here to avoid desync
		DisplayFlavorText(ownedCopies, allowCrafting, craftable, sellable);
	}

}
