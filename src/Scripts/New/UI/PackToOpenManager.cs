/*
 * Fills the shop's pack slots from a PackBoxData. Initialize picks the up and down sprite sets for
 * the box's army, shows each non-empty slot with sprites chosen by that slot's sprite index, and
 * hides the empty ones. GetIndexOfPack maps a clicked PackToOpen back to its slot position.
 */
using UnityEngine;

public class PackToOpenManager : MonoBehaviour {
	public PackToOpen[] packToOpenSlots;
	public CardSprites cardSprites;
	
	// Sprites
	[Header("Neutral")]
	public Sprite[] packUpSprites;
	public Sprite[] packDownSprites;
	public Sprite[] packFlashUpSprites;
	public Sprite[] packFlashDownSprites;
	[Header("Elf")]
	public Sprite[] packUpSpritesElf;
	public Sprite[] packDownSpritesElf;
	[Header("Orc")]
	public Sprite[] packUpSpritesOrc;
	public Sprite[] packDownSpritesOrc;
	[Header("Vampire")]
	public Sprite[] packUpSpritesVampire;
	public Sprite[] packDownSpritesVampire;
	[Header("Necromancer")]
	public Sprite[] packUpSpritesNecro;
	public Sprite[] packDownSpritesNecro;
	[Header("Knight")]
	public Sprite[] packUpSpritesKnight;
	public Sprite[] packDownSpritesKnight;
	[Header("Watcher")]
	public Sprite[] packUpSpritesWatcher;
	public Sprite[] packDownSpritesWatcher;

	public void Initialize (bool flashOn,PackBoxData boxData) {
		Debug.Log("Initialize pack box for army "+boxData.armyColor+", legendaryFound "+boxData.legendaryFound);
		
		if (boxData.emptySlots.Length < packToOpenSlots.Length) {
			Debug.LogError("Data on packsAvailable has fewer items ( "+boxData.emptySlots.Length+") than packToOpenSlots ( "+packToOpenSlots.Length);
		}
		
		// Neutral sprites are the default, kept for any army not matched below.
		Sprite[] packUpSpritesSelect = packUpSprites;
		Sprite[] packDownSpritesSelect = packDownSprites;
		switch (boxData.armyColor) {
			case CardArmy.Elves:
				packUpSpritesSelect = packUpSpritesElf;
				packDownSpritesSelect = packDownSpritesElf;				
				break;
			case CardArmy.Orcs:
				packUpSpritesSelect = packUpSpritesOrc;
				packDownSpritesSelect = packDownSpritesOrc;				
				break;
			case CardArmy.Vampires:
				packUpSpritesSelect = packUpSpritesVampire;
				packDownSpritesSelect = packDownSpritesVampire;				
				break;
			case CardArmy.Undead:
				packUpSpritesSelect = packUpSpritesNecro;
				packDownSpritesSelect = packDownSpritesNecro;				
				break;
			case CardArmy.Knight:
				packUpSpritesSelect = packUpSpritesKnight;
				packDownSpritesSelect = packDownSpritesKnight;				
				break;
			case CardArmy.Watcher:
				packUpSpritesSelect = packUpSpritesWatcher;
				packDownSpritesSelect = packDownSpritesWatcher;				
				break;

		}

		// Set up PackToOpen slots
		for (int i=0;i<packToOpenSlots.Length;i++) {
			if (!boxData.emptySlots[i]) {
				packToOpenSlots[i].gameObject.SetActive(true);
				// Each sprite index wraps with modulo over its own array, so with three sprites an
				// index of 7 selects element 1; the flash sprites are the neutral ones whatever
				// the army.
				packToOpenSlots[i].SetupPack(
					flashOn,
					packUpSpritesSelect[boxData.slotSpriteIndexes[i]%packUpSpritesSelect.Length],
					packDownSpritesSelect[boxData.slotSpriteIndexes[i]%packDownSpritesSelect.Length],
					packFlashUpSprites[boxData.slotSpriteIndexes[i]%packFlashUpSprites.Length],
					packFlashDownSprites[boxData.slotSpriteIndexes[i]%packFlashDownSprites.Length],
					boxData.legendaryFound);
			} else {
				packToOpenSlots[i].gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Linear search by reference; when the pack is not among the slots it logs an error and
	/// returns 0, the same as the first slot.
	/// </summary>
	public int GetIndexOfPack (PackToOpen packSelected) {
		for (int i=0;i<packToOpenSlots.Length;i++) {
			if (packToOpenSlots[i] == packSelected)
				return i;
		}
		Debug.LogError("Can't GetIndexOfPack!!");
		return 0;
	}
}
