using UnityEngine;
using TMPro;

/* 
 * Small popup which displays
 * character name and lore. Also
 * changes the band image (same for every character tho) 
 */

public class CharacterInfo : PopupMenu {
	public TextMeshPro charName;
	public TextMeshPro charDesc;
	public SpriteRenderer parchmentImage;
	/// <summary>
	/// The parchment sprite comes from the caller; the hero supplies only the name and flavor text.
	/// </summary>
	public void SetupHero(RawCardScript hero, Sprite parchmentSprite) {
		charName.text = hero.cardName;
		charDesc.text = hero.flavorText;
		parchmentImage.sprite = parchmentSprite;
	}
}
