// Base of the card faces outside the battle field (display, album, cemetery, shop, booster cards): fills the face from a RawCardScript.
using UnityEngine;
using TMPro;

/// <summary>
/// Every renderer and text field here may be left unassigned in the inspector, and SetRawCardData
/// checks each one before writing to it; the CardSprites argument, however, is read without a check
/// whenever the card is non-null.
/// </summary>
public class BasicCardScript : MonoBehaviour
{
    public SpriteRenderer cardImage;
    public SpriteRenderer cardFrame;
    public SpriteRenderer cardFrameOver;
    public SpriteRenderer cardLight;
    public SpriteRenderer healthFrameGrey;
    public SpriteRenderer attackFrameGrey;
    public SpriteRenderer racePlaque;
    public SpriteRenderer rarityIcon;
    public SpriteRenderer eraIcon;
    public TextMeshPro nameText, costText, descText, raceText, healthText, attackText;
    public TextMeshPro placeholderArt;

    /// <summary>
    /// Only SetRawCardData writes this, so it holds whatever card was last passed in, including
    /// null.
    /// </summary>
    public RawCardScript rawCardData { get; private set; }

    public string cardName { get { return rawCardData != null ? rawCardData.cardName : string.Empty; } }
    /// <summary>
    /// Unlike cardName and cardRarity, this has no fallback, so read it only after a non-null card
    /// has been set.
    /// </summary>
    public CardTypeOptions cardType { get { return rawCardData.cardType; } }
    public int cardRarity { get { return rawCardData != null ? rawCardData.cardRarity : 0; } }

    /// <summary>
    /// Forwards with highlightNotOwned off and ability index 0, so a card with active abilities
    /// shows its first ability in the description.
    /// </summary>
    public void SetRawCardData(RawCardScript card, CardSprites cardSprites)
    {
        SetRawCardData(card, false, cardSprites, 0);
    }

    public void SetRawCardData(RawCardScript card, CardSprites cardSprites, int activeAbilityIndex)
    {
        SetRawCardData(card, false, cardSprites, activeAbilityIndex);
    }

    public void SetRawCardData(RawCardScript card, bool highlightNotOwned, CardSprites cardSprites, int activeAbilityIndex)
    {
        // The card is stored before the null check, and on null the method returns without
        // touching any visual, so the face keeps showing the previous card.
        rawCardData = card;
        if (card == null)
        {
            return;
        }
        bool isUnitType = SupportMethods.IsUnitType(card.cardType);
        bool showRace = SupportMethods.ShowRacePlaque(card);

        SetText(nameText, card.GetLocalizedCardName());
        SetText(costText, card.manaCost.ToString());
        SetText(healthText, card.maxHealth.ToString());
        SetText(attackText, card.attack.ToString());
        // Minions show their race in this text, and every other type shows its spell type there.
        SetText(raceText, card.cardType == CardTypeOptions.minion ? GameStaticData.CardRaceToString(card.cardRace) : GameStaticData.SpellTypeToString(card.spellType));
        if (descText != null)
        {
            string desc = GetDescText(card, activeAbilityIndex);
            descText.text = desc;
            descText.gameObject.SetActive(!string.IsNullOrEmpty(desc));
            // The description's height comes from cardSprites, with one value when the race plaque
            // is shown and another when it is hidden.
            descText.transform.localPosition = new Vector2(descText.transform.localPosition.x, showRace ? cardSprites.minionDescYPos : cardSprites.nonMinionDescYPos);
        }
        if (costText != null)
        {
            // The cost text is red when highlightNotOwned is set and uses the normal mana material
            // otherwise; the two shorter overloads always pass false.
            costText.fontMaterial = highlightNotOwned ? cardSprites.redFontMaterial : cardSprites.manaFontMaterial;
        }

        // Health, attack and their grey frames appear only for the types that SupportMethods
        // counts as units.
        if (healthText != null) healthText.gameObject.SetActive(isUnitType);
        if (attackText != null) attackText.gameObject.SetActive(isUnitType);
        if (healthFrameGrey != null) healthFrameGrey.gameObject.SetActive(isUnitType);
        if (attackFrameGrey != null) attackFrameGrey.gameObject.SetActive(isUnitType);
        if (racePlaque != null) racePlaque.gameObject.SetActive(showRace);
        if (raceText != null) raceText.gameObject.SetActive(showRace);

        if (cardFrame != null)
        {
            cardFrame.sprite = cardSprites.GetCardSprite(card.cardType, card.cardRarity);
            // The frame sprite depends on type and rarity, and its tint depends on the card's
            // army.
            cardFrame.color = cardSprites.GetCardColor(card.cardArmy);
        }
        if (cardFrameOver != null) cardFrameOver.sprite = cardSprites.GetCardOverSprite(card.cardType, card.cardRarity);
        if (cardLight != null) cardLight.sprite = cardSprites.GetCardLightSprite(card.cardType, card.cardRarity);
        // Hero cards still get their rarity colour and expansion sprite set, but both icons stay
        // hidden.
        bool isHero = card.cardType == CardTypeOptions.hero;
        if (rarityIcon != null)
        {
            rarityIcon.color = cardSprites.GetRarityColor(card.cardRarity);
            rarityIcon.gameObject.SetActive(!isHero);
        }
        if (eraIcon != null)
        {
            eraIcon.sprite = cardSprites.GetExpansionSprite(card.expansionPack);
            eraIcon.gameObject.SetActive(!isHero);
        }

        // Placeholder art needs both the card's own flag and the global switch; when both are on,
        // the unit or spell dummy sprite replaces the art and the card name is written over it.
        bool showPlaceholder = card.placeholderArt && GameStaticData.showPlaceholderSign;
        if (cardImage != null)
        {
            cardImage.sprite = showPlaceholder ? (isUnitType ? cardSprites.dummyMinionSprite : cardSprites.dummySpellSprite) : card.cardSprite;
        }
        if (placeholderArt != null)
        {
            placeholderArt.text = card.GetLocalizedCardName();
            placeholderArt.gameObject.SetActive(showPlaceholder);
        }
    }

    /// <summary>
    /// Example: the description "Taunt" with ability index 0 and mana cost 2 gives "Taunt", a
    /// newline, a bold "(2)" and the ability text. An empty description gets no leading newline. An
    /// index outside the ability list, or a card without active abilities, returns the description
    /// alone.
    /// </summary>
    private static string GetDescText(RawCardScript card, int activeAbilityIndex)
    {
        string result = card.GetLocalizedCardDesc();
        bool showAbility = card.hasActiveAbility && card.activeAbilities != null && activeAbilityIndex >= 0 && activeAbilityIndex < card.activeAbilities.Count;
        if (showAbility)
        {
            if (!string.IsNullOrEmpty(result))
            {
                result += "\n";
            }
            result += "<b>(" + card.activeAbilities[activeAbilityIndex].manaCost + ")</b> " + card.GetLocalizedAbilityDesc(activeAbilityIndex);
        }
        return result;
    }

    private static void SetText(TextMeshPro text, string value)
    {
        if (text != null)
        {
            text.text = value;
        }
    }
}
