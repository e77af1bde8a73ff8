/*
 * Shows a popup listing the balance changes in one news entry: a message, one card or ability tile
 * per change, and a button labelled OK for the last series and Next otherwise. ShowBalanceChanges
 * stores the caller's callback, hides every slot, then has DisplayChangeSeries fill one slot per
 * change and lay the slots out in a centred row. DisplayChangeItem looks up each changed id in the
 * player's card collection first, then in the hero library and each hero's trait, defense and
 * mercenary bonus cards. OnOkClick and OnCancelClick report the choice through the stored
 * callback, so ShowBalanceChanges must run before either.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class BalanceChangesPopup : PopupMenu
{
    public TextMeshPro messageText;

    public ButtonSounds buttonSound;

    public RebalancedCardDisplay[] cardSlots;
    public RebalancedSkillSlot[] abilitySlots;

    public ClickButtonNavigationSwitchable button;

    private System.Action<bool> result;

    public void ShowBalanceChanges(BalanceNewsDataDisplay newsData, GameMenuManager manager, System.Action<bool> callback)
    {
        Debug.Log("ShowBalanceChanges, lastSeries = " + newsData.lastSeries);

        result = callback;
        if (messageText != null)
        {
            messageText.text = newsData.message;
            messageText.gameObject.SetActive(true);
        }
        else
        {
            messageText.gameObject.SetActive(false);

        }

        // Every slot is hidden first so that tiles from a series shown earlier do not stay
        // visible; only the slots filled below are switched back on.
        ClearSlots();

        if (newsData.balanceChangeSeries != null)
        {
            DisplayChangeSeries(newsData.balanceChangeSeries, manager);
        }

        if (newsData.lastSeries)
        {
            button.buttonText.GetComponent<Localize>().SetTerm("MainMenu/General/OK");
        }
        else
        {
            button.buttonText.GetComponent<Localize>().SetTerm("MainMenu/General/Next");
        }

    }

    private void ClearSlots()
    {
        for (int i =0; i< cardSlots.Length; i++)
        {
            cardSlots[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < abilitySlots.Length; i++)
        {
            abilitySlots[i].gameObject.SetActive(false);
        }
    }

    private void DisplayChangeSeries(BalanceChangeSeriesData changeSeries, GameMenuManager manager)
    {

        // The change index is also the slot index, so cardSlots and abilitySlots each need at
        // least as many entries as there are changes. A change with an empty id is skipped and its
        // slot stays hidden, but it still counts in the layout below.
        for (int i = 0; i < changeSeries.balanceChanges.Count; i++)
        {
            if (!string.IsNullOrEmpty(changeSeries.balanceChanges[i].ChangedCardId))
            {
                DisplayChangeItem(changeSeries.balanceChanges[i], i, manager);
            }
        }

        float posOffset = 4.7f;
        float yOffset = 0;

        // The row is centred on zero using the full change count. With 3 changes and an offset of
        // 4.7, initialPos is -4.7, which puts the slots at -4.7, 0 and 4.7. Every slot is
        // positioned, including hidden ones.
        float initialPos = -(posOffset / 2) * (changeSeries.balanceChanges.Count - 1);
        for (int i = 0; i < cardSlots.Length; i++)
        {
            cardSlots[i].transform.localPosition = new Vector2(initialPos + i * posOffset, yOffset);
        }

        // Ability tiles use wider spacing: with 2 changes, initialPos is -2.9 and the slots sit at
        // -2.9 and 2.9.
        posOffset = 5.8f;
        initialPos = -(posOffset / 2) * (changeSeries.balanceChanges.Count - 1);
        for (int i = 0; i < abilitySlots.Length; i++)
        {
            abilitySlots[i].transform.localPosition = new Vector2(initialPos + i * posOffset, yOffset);
        }

    }

    private void DisplayChangeItem(BalanceChangeItemData changedItem, int slotIndex, GameMenuManager manager)
    {
        // A regular card found in the collection goes into a card slot. Anything else is searched
        // for among the heroes and their bonus cards and shown in the ability slot at the same
        // index.
        RawCardScript card = manager.playerData.cardCollection.GetCard(changedItem.ChangedCardId);
        if (card != null)
        {
            cardSlots[slotIndex].SetRawCardData(card, manager.cardSprites);
            cardSlots[slotIndex].DisplayChanges(changedItem.statsChanged);
            cardSlots[slotIndex].gameObject.SetActive(true);
        }
        else
        {
            // The loop runs over every hero even after a match. Once card is set the nested
            // searches are skipped, and only a hero whose own uniqueId matches can still replace
            // it.
            for (int i = 0; i < manager.playerData.heroCollection.cardLibrary.Count; i++)
            {
                if (manager.playerData.heroCollection.cardLibrary[i].uniqueId == changedItem.ChangedCardId)
                {
                    card = manager.playerData.heroCollection.cardLibrary[i];
                }

                if (card == null)
                {
                    for (int j = 0; j < manager.playerData.heroCollection.cardLibrary[i].heroTrait.Length; j++)
                    {
                        if (manager.playerData.heroCollection.cardLibrary[i].heroTrait[j].uniqueId == changedItem.ChangedCardId)
                        {
                            card = manager.playerData.heroCollection.cardLibrary[i].heroTrait[j];
                        }
                    }
                }
                if (card == null)
                {
                    for (int j = 0; j < manager.playerData.heroCollection.cardLibrary[i].defenseBonus.Length; j++)
                    {
                        if (manager.playerData.heroCollection.cardLibrary[i].defenseBonus[j].uniqueId == changedItem.ChangedCardId)
                        {
                            card = manager.playerData.heroCollection.cardLibrary[i].defenseBonus[j];
                        }

                    }
                }
                if (card == null)
                {
                    for (int j = 0; j < manager.playerData.heroCollection.cardLibrary[i].mercenaryBonus.Length; j++)
                    {
                        if (manager.playerData.heroCollection.cardLibrary[i].mercenaryBonus[j].uniqueId == changedItem.ChangedCardId)
                        {
                            card = manager.playerData.heroCollection.cardLibrary[i].mercenaryBonus[j];
                        }
                    }
                }
            }
            if (card != null)
            {
                if (card.cardType == CardTypeOptions.hero)
                {
                    // The highest flagged active ability is picked, with 0 as the fallback when
                    // none is flagged. If activeAbility1 and activeAbility3 are both flagged, the
                    // index ends at 2.
                    int activeAbilityIndex = 0;
                    if (changedItem.statsChanged.Contains(BalanceChangeType.activeAbility1))
                    {
                        activeAbilityIndex = 0;
                    }
                    if (changedItem.statsChanged.Contains(BalanceChangeType.activeAbility2))
                    {
                        activeAbilityIndex = 1;

                    }
                    if (changedItem.statsChanged.Contains(BalanceChangeType.activeAbility3))
                    {
                        activeAbilityIndex = 2;
                    }
                    Debug.Log("Display active ability " + activeAbilityIndex);
                    abilitySlots[slotIndex].SetupActiveAbility(card, activeAbilityIndex, null);
                    // The unlock level is read from the chosen ability's minHeroLevel, so
                    // activeAbilities must have an entry at that index.
                    abilitySlots[slotIndex].SetupUnlockLevel(card.activeAbilities[activeAbilityIndex].minHeroLevel);
                    abilitySlots[slotIndex].DisplayChanges(changedItem.statsChanged);
                    abilitySlots[slotIndex].gameObject.SetActive(true);
                }
                else
                {
                    // Non-hero entries found in the hero library, such as traits or bonus cards,
                    // are shown as a passive skill.
                    abilitySlots[slotIndex].SetupPassiveSkill(card);
                    abilitySlots[slotIndex].DisplayChanges(changedItem.statsChanged);
                    abilitySlots[slotIndex].gameObject.SetActive(true);

                }

            }
            else
            {
                Debug.LogError("Can't DisplayChangeItem for ChangedCardId " + changedItem.ChangedCardId);
            }
        }
    }

    public void OnOkClick()
    {
        result(true);
    }

    public void OnCancelClick()
    {
        result(false);
    }

    public void PlayButtonSound()
    {
        // audioSource is not declared here and comes from PopupMenu. No sound plays when it or the
        // looked-up sound asset is null.
        SoundAsset dropSound = GameStaticData.GetStaticSound(buttonSound);
        if (audioSource != null && dropSound != null) { audioSource.PlayOneShot(dropSound.clip, dropSound.volume); }
    }
}
