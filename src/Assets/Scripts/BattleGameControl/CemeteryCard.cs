/*
 * Turns on a cemetery card's light in the given side colour and shows its damage badge only when
 * the damage is above zero.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class CemeteryCard : BasicCardScript {

    public TextMeshPro damageText;
    
    public void SetupCemeteryCard(int damage, Color lightColor){
        cardLight.gameObject.SetActive(true);
        cardLight.color = lightColor;

        damageText.gameObject.SetActive(damage>0);
        damageText.text = damage.ToString();
    }
  
}
