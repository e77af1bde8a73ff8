/*
 * Shows a skill's icon, name and description. For hero cards the text comes from the ability at
 * skillIndex in activeAbilities. For any other card type it comes from the card's own sprite, name
 * and description. An index past a hero's abilities only logs an error and leaves the previous
 * content in place.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SkillPopup : PopupMenu
{
    [SerializeField]
    Image skillIcon;
    [SerializeField]
    TMP_Text skillName;
    [SerializeField]
    TMP_Text skillDesc;

    public void Setup(RawCardScript skill, int skillIndex = 0)
    {
        if (skill.cardType == CardTypeOptions.hero)
        {            
            if (skill.activeAbilities.Count > skillIndex)
            {
                skillIcon.sprite = skill.activeAbilities[skillIndex].abilitySprite;
                skillName.text = skill.GetLocalizedAbilityName(skillIndex);
                skillDesc.text = skill.GetLocalizedAbilityDesc(skillIndex);
            }
            else
            {
                Debug.LogError("Trying to setup skill notification out of bounds " + skillIndex);
            }
        }
        else
        {
            skillIcon.sprite = skill.cardSprite;
            skillName.text = skill.GetLocalizedCardName();
            skillDesc.text = skill.GetLocalizedCardDesc();
        }
    }
}
