using UnityEngine;

/*
 * 
 * 
 * Manages the mana sorting collection on card menu
 */
public class ManaPicker : MonoBehaviour {
	public const int ALL_MANA_INDEX = -1;
	public CardAlbumManager manager;
	public ClickButtonSwitchableInt manaPickerAll;
	public ClickButtonSwitchableInt[] manaPickerItems;
	// the index of the currenly selected mana beam, -1 we select all cards
	private int currentManaFilter = ALL_MANA_INDEX;

	public void Init() {

		//  reset mana filter
		currentManaFilter = ALL_MANA_INDEX;

		//  unselect all mana pickers
		manaPickerAll.switchedState = true;
		for (int i = 0; i < manaPickerItems.Length; i++) {
			manaPickerItems[i].switchedState = true;
		}

	}
	public void ClickedManaItem(int manaIndex) {
		// deselect if already selected, same as We pressed "ALL_MANA" button
		if (manaIndex == currentManaFilter || manaIndex == ALL_MANA_INDEX) {
			currentManaFilter = ALL_MANA_INDEX;
		} else {
			currentManaFilter = manaIndex;
		}

		// filter the cards
		manager.FilterByMana(currentManaFilter);

		// change the visual state of pressed buttons
		for (int i = 0; i < manaPickerItems.Length; i++) {
			// Items are offset by one: item 0 matches filter 1. Under the "all" filter, every item
			// is switched on.
			manaPickerItems[i].switchedState = (currentManaFilter == ALL_MANA_INDEX || currentManaFilter == (i + 1));
		}
		manaPickerAll.switchedState = (currentManaFilter == ALL_MANA_INDEX);
	}

}
