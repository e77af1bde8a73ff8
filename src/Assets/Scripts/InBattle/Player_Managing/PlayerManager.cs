/*
 * Tracks one side's hero card placement, name labels and mana. Mana is three counters: slots
 * (totalMana), points left this turn (unusedMana), and slots granted only until the end of this
 * turn (untilEndOfTurnMana). Each mana change ends by pushing the totals to manaManager.ShowMana.
 * Each method leaves unusedMana at most totalMana, as long as that held before it ran.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class PlayerManager : MonoBehaviour
{
    public BattleManager manager;
    public SpriteRenderer fullHero;
    public bool isPlayer;
    public CardScript heroCard;
    public ManaManager manaManager;
    public TextMeshPro nameInBattle;
    public TextMeshPro namePreBattle; // The name in the previous screen; does't appear in battle

    private int totalMana;
    private int unusedMana;
    /// <summary>
    /// Temporary slots counted here are taken back by OnTurnEnd on this side's turn.
    /// </summary>
    private int untilEndOfTurnMana;

    /// <summary>
    /// Shows the full-art sprite only for the player's hero, then places the hero card.
    /// </summary>
    public void SetupFullHero(CardScript card)
    {
        heroCard = card;

        if (card.isPlayer)
        {
            fullHero.gameObject.SetActive(true);
            fullHero.sprite = card.rawCardData.cardSprite;
        }

        // Vertical offset for the screen aspect, from the static norm times the device factor.
        float aspectAdjustNorm = GameStaticData.aspectAdjustNorm * manager.DeviceVariables().unitYOffsetAdjFactor;
        Vector2 CardPos = card.isPlayer ? manager.globalVars.playerHeroPos : manager.globalVars.enemyHeroPos;
        heroCard.SetAsHero(
            new Vector2(CardPos.x, CardPos.y + aspectAdjustNorm),
            Vector3.one * manager.globalVars.heroInPlayScale * manager.GetUnitSizeRatio(card.isPlayer));
        heroCard.transform.parent = transform;
    }

    /// <summary>
    /// Same placement as SetupFullHero, but the full-art sprite is always hidden.
    /// </summary>
    public void SetupHeroInBoard(CardScript card)
    {
        heroCard = card;
        fullHero.gameObject.SetActive(false);

        float aspectAdjustNorm = GameStaticData.aspectAdjustNorm * manager.DeviceVariables().unitYOffsetAdjFactor;
        Vector2 CardPos = card.isPlayer ? manager.globalVars.playerHeroPos : manager.globalVars.enemyHeroPos;
        heroCard.SetAsHero(
            new Vector2(CardPos.x, CardPos.y + aspectAdjustNorm),
            Vector3.one * manager.globalVars.heroInPlayScale * manager.GetUnitSizeRatio(card.isPlayer));
        heroCard.transform.parent = transform;
    }

    /// <summary>
    /// The pre-battle label changes only when alsoPreBattle is true.
    /// </summary>
    public void SetName(string playerName, bool alsoPreBattle)
    {
        nameInBattle.text = playerName;
        if (alsoPreBattle)
        {
            namePreBattle.text = playerName;
        }
    }

    public void ActivateHero(bool isPlayerTurn)
    {
        heroCard.ActivateMinion(isPlayerTurn);
    }

    /// <summary>
    /// untilEndOfTurnMana is left as it is.
    /// </summary>
    public void ResetMana(int initialMana)
    {
        totalMana = initialMana;

        unusedMana = initialMana;
        manaManager.ShowMana(totalMana, unusedMana);
    }

    /// <summary>
    /// A slot is added only below maxMana, and the temporary counter grows only when one was, so
    /// OnTurnEnd never takes back more than was given. With max 10, total 10 and unused 7,
    /// AddNewMana(true) leaves total 10 and raises unused to 8.
    /// </summary>
    public void AddNewMana(bool filledMana, bool untilEndOfTurn = false)
    {
        Debug.Log("Adding new mana, filledMana " + filledMana + ", untilEndOfTurn " + untilEndOfTurn);
        if (totalMana < manager.scenarioVariables.maxMana)
        {
            totalMana++;
            if (untilEndOfTurn)
            {
                untilEndOfTurnMana++;
            }
        }
        if (filledMana && unusedMana < totalMana) // careful here, we could have too much unused mana after adding one max mana but spending the unused mana already
        {
            unusedMana++;
        }

        manaManager.ShowMana(totalMana, unusedMana);

        Debug.Log("After adding, maxMana = " + totalMana.ToString() + " and unused mana = " + unusedMana.ToString());
    }

    public int GetUnusedMana()
    {
        return unusedMana;
    }

    public bool UseMana(int manaUsed)
    {
        Debug.Log("Using " + manaUsed + " mana, out of " + unusedMana + " available");

        // Overspending zeroes the pool and returns false: with 3 unused, UseMana(5) leaves 0.
        if (manaUsed > unusedMana)
        {
            unusedMana = 0;
            manaManager.ShowMana(totalMana, unusedMana);
            return false;
        }

        unusedMana -= manaUsed;

        manaManager.ShowMana(totalMana, unusedMana);

        return true;
    }

    public void RefillMana()
    {
        unusedMana = totalMana;
        manaManager.ShowMana(totalMana, unusedMana);
    }

    /// <summary>
    /// Adds one point back, unless the pool is already full.
    /// </summary>
    public void RefillOneMana()
    {
        Debug.Log("RefillOneMana from unusedMana = " + unusedMana + "out of totalMana = " + totalMana);
        if (unusedMana == totalMana)
        {
            return;
        }

        unusedMana++;
        manaManager.ShowMana(totalMana, unusedMana);
    }

    /// <summary>
    /// Does nothing at 0 slots; otherwise clamps unused to the new total: 5/5 becomes 4/4.
    /// </summary>
    public void DestroyManaSlot()
    {
        Debug.Log("DestroyManaSlot, with maxMana = " + totalMana + " and unused mana = " + unusedMana);
        if (totalMana <= 0)
        {
            return;
        }

        totalMana--;
        if (unusedMana > totalMana)
        {
            unusedMana = totalMana;
        }
        
        manaManager.ShowMana(totalMana, unusedMana);
        Debug.Log("After destroying mana slot, maxMana = " + totalMana + " and unused mana = " + unusedMana);
    }

    /// <summary>
    /// Acts only when this side's turn ends. It removes the temporary slots, not going below 0,
    /// then clamps unused: total 6, temporary 2, unused 5 gives 4 and 4.
    /// </summary>
    public void OnTurnEnd(bool playerTurn)
    {
        if (isPlayer != playerTurn)
        {
            return;
        }

        for (int i = 0; i < untilEndOfTurnMana; i++)
        {
            if (totalMana > 0)
            {
                totalMana--;
            }
        }
        if (unusedMana > totalMana)
        {
            unusedMana = totalMana;
        }
        untilEndOfTurnMana = 0;
        manaManager.ShowMana(totalMana, unusedMana);
    }
}
