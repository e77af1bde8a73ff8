/*
 * Fills a card-effect row's heading and description labels; an effect with a null or empty name is
 * headed by its enchanting card's localized name instead.
 */
using TMPro;
using UnityEngine;

public class CardEffectItem : MonoBehaviour 
{
    public TextMeshPro enchanterText;
    public TextMeshPro effectText;

    public void LoadEffect(CardEffect effect)
    {
        enchanterText.text = string.IsNullOrEmpty(effect.effectName) ? 
            effect.enchantingCard.rawCardData.GetLocalizedCardName() : GameStaticData.GetEffectName(effect);
        effectText.text = GameStaticData.GetEffectDesc(effect);
    }
}
