/*
 * Keeps the album's filter choices and shows them on the popup buttons. It holds one trait filter
 * at a time, with TraitFilter.None meaning no trait. It also holds three toggles: new cards only,
 * default set and expansion set. Every click handler changes one field and then calls
 * UpdateFilters, which first tells the album manager to rebuild its browse list from these fields
 * and then redraws the buttons. Start only resets fields and buttons, so the manager is not asked
 * to refresh at startup.
 */
using UnityEngine;

public class AlbumFilterPopup : PopupMenu
{
	public CardAlbumManager manager;
	/// <summary>
	/// Only one trait can be active. Choosing a trait replaces the previous one rather than adding
	/// to it, and no handler sets it back to None except a reset.
	/// </summary>
	public TraitFilter traitFilter;
	/// <summary>
	/// When true, the browse list is limited to new cards. The two set toggles start true so both
	/// sets show by default.
	/// </summary>
	public bool onlyNewCardsFilter;
	public bool defaultCardsFilter = true;
	public bool expansionCardsFilter = true;

	// Filter buttons
	public ClickButtonNavigation blockButton;
	public ClickButtonNavigation backlashButton;
	public ClickButtonNavigation bloodLinkButton;
	public ClickButtonNavigation covertButton;
	public ClickButtonNavigation flyingButton;
	public ClickButtonNavigation hasteButton;
	public ClickButtonNavigation rallyButton;
	public ClickButtonNavigation rangedButton;
	public ClickButtonNavigation stealthButton;
	public ClickButtonNavigation taintedButton;

	// Negative filters
	public ClickButtonNavigation cantAttackButton;
	public ClickButtonNavigation cowardButton;

	public ClickButtonSwitchable onlyNewCardsButton;
	// other toggles
	public ClickButtonSwitchable defaultExpansionButton;
	public ClickButtonSwitchable otherExpansionButton;

	private void Start()
	{
		ResetFilters();
	}

	public void ResetFilters()
	{
		defaultCardsFilter = true;
		expansionCardsFilter = true;
		onlyNewCardsFilter = false;
		traitFilter = TraitFilter.None;
		UpdateButtonState();
	}

	private void UpdateFilters()
	{
		manager.UpdateCardsToBrowse();
		// The manager is refreshed before the buttons are redrawn. Each button's state comes
		// straight from the fields, so the redraw has no effect on what the manager sees.
		UpdateButtonState();
	}

	private void UpdateButtonState()
	{
		// Exactly one trait button shows as pressed, the one matching traitFilter. With None, none
		// of them does.
		blockButton.pressedState = this.traitFilter == TraitFilter.Block;
		backlashButton.pressedState = this.traitFilter == TraitFilter.Backlash;
		bloodLinkButton.pressedState = this.traitFilter == TraitFilter.BloodLink;
		covertButton.pressedState = this.traitFilter == TraitFilter.Covert;
		flyingButton.pressedState = this.traitFilter == TraitFilter.Flying;
		hasteButton.pressedState = this.traitFilter == TraitFilter.Haste;
		rallyButton.pressedState = this.traitFilter == TraitFilter.Rally;
		rangedButton.pressedState = this.traitFilter == TraitFilter.Ranged;
		stealthButton.pressedState = this.traitFilter == TraitFilter.Stealth;
		taintedButton.pressedState = this.traitFilter == TraitFilter.Tainted;
		cantAttackButton.pressedState = this.traitFilter == TraitFilter.CantAttack;
		cowardButton.pressedState = this.traitFilter == TraitFilter.Coward;
		
		this.defaultExpansionButton.switchedState = defaultCardsFilter;
		this.otherExpansionButton.switchedState = expansionCardsFilter;
		// This switch is drawn inverted: it shows switched on while the new-only filter is off.
		this.onlyNewCardsButton.switchedState = !onlyNewCardsFilter;
	}

	public void ClickClearFilters()
	{
		ResetFilters();
		// ResetFilters already redraws the buttons. UpdateFilters is still needed so the album
		// manager rebuilds its list with the cleared filters.
		UpdateFilters();
	}

	public void ClickNewCards()
	{
		onlyNewCardsFilter = !onlyNewCardsFilter;
		UpdateFilters();
	}

	public void ClickBlock()
	{
		// Clicking the trait that is already active sets it again rather than clearing it.
		traitFilter = TraitFilter.Block;
		UpdateFilters();
	}

	public void ClickBacklash()
	{
		traitFilter = TraitFilter.Backlash;
		UpdateFilters();
	}

	public void ClickBloodLink()
	{
		traitFilter = TraitFilter.BloodLink;
		UpdateFilters();
	}

	public void ClickCovert()
	{
		traitFilter = TraitFilter.Covert;
		UpdateFilters();
	}

	public void ClickFlying()
	{
		traitFilter = TraitFilter.Flying;
		UpdateFilters();
	}

	public void ClickHaste()
	{
		traitFilter = TraitFilter.Haste;
		UpdateFilters();
	}

	public void ClickRally()
	{
		traitFilter = TraitFilter.Rally;
		UpdateFilters();
	}

	public void ClickRanged()
	{
		traitFilter = TraitFilter.Ranged;
		UpdateFilters();
	}

	public void ClickStealth()
	{
		traitFilter = TraitFilter.Stealth;
		UpdateFilters();
	}

	public void ClickTainted()
	{
		traitFilter = TraitFilter.Tainted;
		UpdateFilters();
	}

	public void ClickCantAttack()
	{
		traitFilter = TraitFilter.CantAttack;
		UpdateFilters();
	}

	public void ClickCoward()
	{
		traitFilter = TraitFilter.Coward;
		UpdateFilters();
	}

	public void ClickExpansionOther()
	{
		expansionCardsFilter = !expansionCardsFilter;
		UpdateFilters();
	}

	private void ClickExpansionDefault()
	{
		defaultCardsFilter = !defaultCardsFilter;
		UpdateFilters();
	}
}
