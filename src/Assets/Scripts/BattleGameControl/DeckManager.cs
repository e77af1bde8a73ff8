/*
 * Shows how many cards are left when the deck is clicked, with a localized label. BattleManager
 * decides whether displaying is allowed and supplies the count. The text is written only when it
 * is shown, so the number stays fixed while it is visible.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class DeckManager : MonoBehaviour {
    public BattleManager manager;
    public TextMeshPro deckSizeText;
    public bool isPlayer;
	
    void OnMouseDown() {
        manager.ShowDeckSize(isPlayer);
    }

    public void DisplayDeckSize(bool showY, int cardsLeft) {
        // This gate covers hiding the text as well as showing it.
        if (!manager.CanDisplayDeckSize()) return;
        if (showY && !deckSizeText.gameObject.activeSelf) {
            deckSizeText.gameObject.SetActive(true);
            deckSizeText.text = LocalizationManager.GetTermTranslation("Battle/HUD/CardsLeft") + ": " + cardsLeft.ToString();
        }
        if (!showY) {
            deckSizeText.gameObject.SetActive(false);
        }
    }
}
