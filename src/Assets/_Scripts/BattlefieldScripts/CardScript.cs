/*
 * Drives one battle card in Unity, from deck through hand and field to the cemetery, and holds the
 * per-card battle state, with most movement, fades and scaling done by DOTween tweens.
 * SetRawCardData draws the face from the card definition and CardSetup then copies its stats and
 * traits into the inherited fields. From there, state-changing methods and coroutines move the
 * card between CardStateOptions values, while SetObjectVisibility, SetSortingLayer and
 * SetSortingOrder keep the renderers in line with that state. Rules reach the BattleManager as
 * queued BattleActions or calls into rawCardData and, for heroes, the hero trait. Buffs live in
 * activeEffects, and many coroutines share animFlag, which a tween's FinishedAnim callback clears.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;

public class CardScript : EntityScript
{
    /// <summary>
    /// SetSortingLayer picks one of these four IDs by layer name for the renderers it sets by ID
    /// (the placeholder mesh and the TextMeshPro texts). ShowManaCostAura also uses GameFXLayerID
    /// directly.
    /// </summary>
    private int BackgroundLayerID = 1954195551;
    private int ElementsLayerID = 229362899;
    private int HandLayerID = 2099470215;
    private int GameFXLayerID = 2007638115;

    public SpriteRenderer minionFrame, healthFrame, attackFrame, manaIcon;
    public SpriteRenderer cardBack;
    public SpriteRenderer cardBackIcon;
    public BoxCollider2D cardCollider;
    public SpriteRenderer damageIcon;
    public TextMeshPro damageText;
    public SpriteRenderer minionLight;
    public TextMeshPro healText;
    public SpriteRenderer healIcon;
    public SpriteRenderer healbgLight;
    public SpriteRenderer canAttackAnim;
    public SpriteRenderer canAbilityAnim;

    public SpriteRenderer mulliganIcon;

    public SpriteRenderer abilityIcon, abilityIcon2, abilityIcon3;
    public SpriteRenderer taintedFrame;
    public SpriteRenderer rootFrame;
    public SpriteRenderer activeAbilityFrame;
    public SpriteRenderer cantAttackFrame;
    public SpriteRenderer blockIcon;
    public SpriteRenderer flyingFrame;
    public SpriteRenderer covertFrame;
    public ParticleSystemRenderer stealthAnim;
    public ParticleSystemRenderer enchantedAura;

    public SpriteRenderer activeAbilityAnim;
    public SpriteRenderer cardFrame;
    public SpriteRenderer cardFrameOver;
    public TextMeshPro nameText, costText, descText, raceText, healthText, attackText;
    public SpriteRenderer cardLight;
    public SpriteRenderer rarityIcon, eraIcon, racePlaque, groundCrash;

    public GameObject summonSicknessAnim;

    /// <summary>
    /// Set by a mouse-down on a card in play and cleared on mouse-up. While it holds, Update shows
    /// minionLight in the selected color.
    /// </summary>
    private bool selectedFlag;
    /// <summary>
    /// True between DisplayingActiveAbility and StopDisplayingActiveAbility. While it is set,
    /// Update neither recolors nor hides minionLight, so the ability highlight stays.
    /// </summary>
    private bool displayingAbilityFlag;
    /// <summary>
    /// Kept apart from animFlag so that ReceiveDamage waits only for its own bump tween, through
    /// AfterDamageAnim.
    /// </summary>
    private bool damageAnimFlag;
    /// <summary>
    /// Marks a press on a unit in play that is still held. Once it has been held for more than 0.3
    /// seconds, Update opens the large card display.
    /// </summary>
    private bool inPlayClickFlag;
    private float inPlayClickTime;
    /// <summary>
    /// Records that Update opened the card display, so that the display is closed on the first
    /// frame after the press ends.
    /// </summary>
    private bool displayingCardFlag;
    /// <summary>
    /// Lets one press toggle a mulligan card only once. Both mulligan branches in OnMouseDown run
    /// in the same call, and without this flag the second branch would flip the state straight
    /// back.
    /// </summary>
    private bool inMulliganClickFlag;

    /// <summary>
    /// Effect objects parented to the card while it is in play, such as the condemn loop.
    /// StopAnimsInPlay destroys them and clears the list.
    /// </summary>
    private List<GameObject> activeAnimsInPlay;

    private BattleManager manager;

    /// <summary>
    /// Saved by ShowCardInHand before the card is lifted and straightened, and restored by
    /// StopShowingCardInHand.
    /// </summary>
    private Vector3 originalPosInHand;
    private Quaternion originalRotInHand;
    /// <summary>
    /// Resting spot of the unit on the field. AfterAttack and ReceiveAttackAnim tween back to it,
    /// so it must be updated whenever the unit is moved to a new spot on the board.
    /// </summary>
    private Vector2 originalPosInPlay;
    /// <summary>
    /// Hand size from the last SetColliderInHand call for a player card. It is reused to rebuild
    /// the collider when an enlarged card drops back into the hand.
    /// </summary>
    private int lastCardsInHandCount;

    /// <summary>
    /// The running bump tweens on the number texts. They are kept so that a new value can kill an
    /// unfinished bump and reset the text scale before starting another one.
    /// </summary>
    private Tweener healthTween, attackTween, costTween;

    /// <summary>
    /// Spell-play effect created by DissolveWholeCard. It is destroyed when a targeted spell is
    /// pulled back out of play.
    /// </summary>
    private GameObject playCardAnim;

    public bool hasActiveAbility { get; private set; }
    public int activeAbilityCost { get; private set; }
    /// <summary>
    /// Index into rawCardData.activeAbilities. SetRawCardData sets it to 0, and
    /// SetupWarlordActiveAbility can set another index for a warlord.
    /// </summary>
    public int activeAbilityChosen { get; private set; }
    public CardStateOptions cardState { get; private set; }
    public int uniqueInGameID { get; set; }
    public bool showingAsPotentialTargetFlag { get; private set; }
    /// <summary>
    /// Shared wait flag: a coroutine sets it, starts a tween whose OnComplete calls FinishedAnim,
    /// then polls it every 0.1 seconds. There is one flag per card, so any FinishedAnim call ends
    /// every wait that is polling it at that moment.
    /// </summary>
    public bool animFlag { get; private set; }
    /// <summary>
    /// Computed by ActivateMinion. ActivateTraitAnim sets it for haste and Ensnare clears it, so it
    /// can change between turn starts.
    /// </summary>
    public bool canAct { get; private set; }
    /// <summary>
    /// True for a minion or hero that has not attacked this turn and is not rooted, summon-sick or
    /// barred from attacking. Unlike canAct, it ignores whose turn it is, the card's state and the
    /// UI state.
    /// </summary>
    public bool mightAct
    {
        get
        {
            return attacksThisTurn == 0 && ((cardType == CardTypeOptions.minion | cardType == CardTypeOptions.hero) && !root && summonSickness == false && !currentCantAttack);
        }
    }
    /// <summary>
    /// Set by ActivateCard and read by SetObjectVisibility to decide whether the playable light
    /// shows.
    /// </summary>
    public bool canBePlayed { get; private set; }

    private static Dictionary<string, int> ama;

    /// <summary>
    /// Creates the effect and in-play animation lists as soon as the object exists, so AddEffect,
    /// turn hooks and StopAnimsInPlay can use them before CardSetup runs.
    /// </summary>
    private void Awake()
    {
        showingAsPotentialTargetFlag = false;
        canAct = false;
        canBePlayed = false;
        animFlag = false;
        activeEffects = new List<CardEffect>();
        activeAnimsInPlay = new List<GameObject>();
    }

    /// <summary>
    /// Draws the card face from a definition: the texts, the frame, light and icon sprites chosen
    /// by type, rarity, army and expansion, the art and its placement, and the first active
    /// ability's cost. The battle stats and trait flags are copied later by CardSetup. rawCardData
    /// is assigned first because GetDescText reads it.
    /// </summary>
    public void SetRawCardData(RawCardScript card, CardSprites cardSprites)
    {
        rawCardData = card;
        bool isHero = (card.cardType == CardTypeOptions.hero);

        nameText.text = card.GetLocalizedCardName();
        costText.text = card.manaCost.ToString();

        // The combined description, holding the card text plus the active ability line. An empty
        // result blanks and hides the text object.
        string descText = GetDescText();

        if (String.IsNullOrEmpty(descText))
        {
            this.descText.text = string.Empty;
            this.descText.gameObject.SetActive(false);
        }
        else
        {
            this.descText.text = descText;
        }

        healthText.text = card.maxHealth.ToString();
        attackText.text = card.attack.ToString();

        // Hero cards whose art is not hero art are shrunk to 0.88 of their size. Every other card
        // is reset to full scale, because the card object may be reused.
        if (card.cardType == CardTypeOptions.hero && card.nonHeroSprite)
        {
            cardImage.transform.localScale = 0.88f * Vector3.one;
        }
        else
        {
            cardImage.transform.localScale = Vector3.one;
        }
        // Buildings place their art higher, at a local y of 0.44 against 0.33 for every other
        // type. The x position is kept.
        float newImageY = (card.cardType == CardTypeOptions.building) ? 0.44f : 0.33f;
        cardImage.transform.localPosition = new Vector2(cardImage.transform.localPosition.x, newImageY);

        // The rarity and era icons show only while the full frame is active, and never on heroes.
        rarityIcon.gameObject.SetActive(cardFrame.gameObject.activeSelf && !isHero);
        eraIcon.gameObject.SetActive(cardFrame.gameObject.activeSelf && !isHero);
        rarityIcon.color = cardSprites.GetRarityColor(card.cardRarity);
        eraIcon.sprite = cardSprites.GetExpansionSprite(card.expansionPack);
        cardLight.sprite = cardSprites.GetCardLightSprite(card.cardType, card.cardRarity);

        // Minions show their race on this line and every other type shows its spell type.
        // ShowRacePlaque decides whether the plaque and text show at all.
        raceText.text = (cardType == CardTypeOptions.minion) ? GameStaticData.CardRaceToString(cardRace) : GameStaticData.SpellTypeToString(card.spellType);
        racePlaque.gameObject.SetActive(SupportMethods.ShowRacePlaque(rawCardData));
        raceText.gameObject.SetActive(SupportMethods.ShowRacePlaque(rawCardData));

        cardFrame.sprite = cardSprites.GetCardSprite(card.cardType, card.cardRarity);
        cardFrameOver.sprite = cardSprites.GetCardOverSprite(card.cardType, card.cardRarity);

        // Attack and health frames and numbers exist only for unit types, as decided by
        // SupportMethods.IsUnitType.
        bool isUnitType = SupportMethods.IsUnitType(card.cardType);
        healthFrame.gameObject.SetActive(isUnitType);
        attackFrame.gameObject.SetActive(isUnitType);
        healthText.gameObject.SetActive(isUnitType);
        attackText.gameObject.SetActive(isUnitType);

        cardFrame.color = cardSprites.GetCardColor(card.cardArmy);

        // The description moves to one of two heights from cardSprites, depending on whether a
        // race plaque takes space on the card.
        float newDescY = SupportMethods.ShowRacePlaque(rawCardData) ? cardSprites.minionDescYPos : cardSprites.nonMinionDescYPos;
        this.descText.transform.localPosition = new Vector2(this.descText.transform.localPosition.x, newDescY);

        groundCrash.gameObject.SetActive(false);

        hasActiveAbility = card.hasActiveAbility;

        // Ordinary cards always start on ability 0. Its mana cost is cached in activeAbilityCost,
        // which CanUseAbilityNow compares with the owner's unused mana.
        if (hasActiveAbility)
        {
            activeAbilityChosen = 0;
            activeAbilityCost = card.activeAbilities[activeAbilityChosen].manaCost;
        }

        // With placeholder art and the global sign switch on, generic art is used (minion art for
        // minions and heroes, spell art otherwise) and the card name is written on it.
        if (card.placeholderArt && GameStaticData.showPlaceholderSign)
        {
            cardImage.sprite = (cardType == CardTypeOptions.minion || cardType == CardTypeOptions.hero) ? cardSprites.dummyMinionSprite : cardSprites.dummySpellSprite;
            placeholderArt.text = card.GetLocalizedCardName();
        }
        else
        {
            cardImage.sprite = card.cardSprite;

        }
        // The placeholder label is hidden here. SetObjectVisibility and DissolveMinionCard decide
        // later when it shows over the bare art.
        placeholderArt.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds the shown description from the localized card text and, for cards with an active
    /// ability, a bold mana cost in parentheses followed by the text of ability
    /// activeAbilityChosen. The newline is added only when both parts exist, so a card with only an
    /// ability gets no blank first line. Example: some text and a 2-cost ability give the text, a
    /// newline, a bold "(2)", then the ability text.
    /// </summary>
    private string GetDescText()
    {
        string result = rawCardData.GetLocalizedCardDesc();

        if (!String.IsNullOrEmpty(result))
        {
            if (rawCardData.hasActiveAbility)
            {
                result += "\n";
            }
        }

        if (rawCardData.hasActiveAbility)
        {
            result += "<b>(" + rawCardData.activeAbilities[activeAbilityChosen].manaCost + ")</b> " + rawCardData.GetLocalizedAbilityDesc(activeAbilityChosen);
        }

        return result;
    }

    /// <summary>
    /// Binds the card to the battle manager and resets its battle state from the definition: full
    /// health, printed attack, no attacks this turn, not disenchanted, and the trait flags copied
    /// from rawCardData. It reads rawCardData, so SetRawCardData must run first. Later buffs change
    /// these copies, not the definition.
    /// </summary>
    public void CardSetup(BattleManager mgr, CardSprites cardSprites, bool isPlayer, CardArmy mainArmy)
    {
        manager = mgr;

        this.isPlayer = isPlayer;

        currentMaxHealth = rawCardData.maxHealth;
        currentBaseAttack = rawCardData.attack;
        currentHealth = currentMaxHealth;

        attacksThisTurn = 0;
        disenchanted = false;

        // Heroes get the hero frame, and every other card gets the in-hand unit frame.
        // TransformMinionFrame swaps that frame when the unit enters or leaves the field.
        minionFrame.sprite = (cardType == CardTypeOptions.hero) ? cardSprites.heroFrameSprite : cardSprites.GetMinionInHandFrameSprite(cardRarity);
        minionLight.sprite = cardSprites.GetMinionLightSprite(cardType, cardRarity);

        showCustomAbility = rawCardData.showCustomAbilityIcon;
        berserk = rawCardData.berserk;
        bodyguard = rawCardData.bodyguard;
        covert = rawCardData.covert;
        haste = rawCardData.haste;
        ranged = rawCardData.ranged;
        fear = rawCardData.fear;
        coward = rawCardData.coward;
        fearless = rawCardData.fearless;
        stealth = rawCardData.stealth;
        bloodLink = rawCardData.bloodLink;
        cantAttack = rawCardData.cantAttack;
        tainted = rawCardData.tainted;
        block = rawCardData.block;
        flying = rawCardData.flying;
        magicResistance = rawCardData.magicResistance;
        backlash = rawCardData.actsOnBacklash;
        // The card back shows the icon of the side's main army.
        cardBackIcon.sprite = cardSprites.GetArmyIconSprite(mainArmy);

        summonSicknessAnim.SetActive(false);
    }

    /// <summary>
    /// Recomputes canAct and restarts the rotating rings that mark a unit able to attack or use its
    /// ability. canAct needs the owner's turn, the plain inPlay state, no attack or ability used
    /// yet, a non-building, and a unit that is neither rooted nor summon-sick. Each ring then also
    /// passes CanAttackNow or CanUseAbilityNow, which add checks on action permission, UI state,
    /// attack and mana.
    /// </summary>
    public void ActivateMinion(bool isPlayerTurn)
    {
        canAct = (isPlayer == isPlayerTurn) && cardState == CardStateOptions.inPlay && attacksThisTurn == 0
            && cardType != CardTypeOptions.building && !root && !summonSickness;
        canAttackAnim.gameObject.SetActive(CanAttackNow());
        if (canAttackAnim.gameObject.activeSelf)
        {
            // DOKill comes first so that repeated calls do not stack endless rotations.
            // SetLoops(-1, Incremental) with LocalAxisAdd keeps adding 360 degrees, one turn per
            // attackAnimRotTime.
            canAttackAnim.transform.DOKill();
            canAttackAnim.transform.DORotate(new Vector3(0, 0, 360), manager.globalVars.attackAnimRotTime, RotateMode.LocalAxisAdd).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
        }

        canAbilityAnim.gameObject.SetActive(CanUseAbilityNow());
        if (canAbilityAnim.gameObject.activeSelf)
        {
            canAbilityAnim.transform.DOKill();
            canAbilityAnim.transform.DORotate(new Vector3(0, 0, 360), manager.globalVars.attackAnimRotTime, RotateMode.LocalAxisAdd).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
        }
    }

    public void SetAsPlayer(bool isPlayer, CardSprites cardSprites, CardArmy army)
    {
        this.isPlayer = isPlayer;
        cardBackIcon.sprite = cardSprites.GetArmyIconSprite(army);
    }
    /// <summary>
    /// Gates both the attack ring and drag-to-attack. The unit needs positive attack and no
    /// cant-attack trait, actions must be allowed for its side, it must be in play or attacking,
    /// and the UI must be in normal battle or minionAttacking. Only then does canAct decide.
    /// Example: a unit with 0 attack returns false even when canAct is true.
    /// </summary>
    private bool CanAttackNow()
    {
        if (currentAttack <= 0)
        {
            return false;
        }
        if (currentCantAttack)
        {
            return false;
        }
        if ((isPlayer && !manager.allowPlayerActionsFlag) || (!isPlayer && !manager.allowEnemyActionsFlag))
        {
            return false;
        }
        if (cardState != CardStateOptions.inPlay && cardState != CardStateOptions.inPlayAttacking)
        {
            return false;
        }
        if ((manager.GetUIState() != UIstateOptions.normalBattle) && (manager.GetUIState() != UIstateOptions.minionAttacking))
        {
            Debug.Log("@£$@£$@£ CanAttackNow = false because manager.GetUIState = " + manager.GetUIState());
            return false;
        }

        return canAct;
    }

    /// <summary>
    /// The matching gate for active abilities. Attack does not matter, but the owner's unused mana
    /// must cover activeAbilityCost, and the targetedActiveAbility UI state is also accepted.
    /// Example: a cost of 3 with 2 unused mana returns false.
    /// </summary>
    private bool CanUseAbilityNow()
    {
        if (!hasActiveAbility)
        {
            return false;
        }
        if ((isPlayer && !manager.allowPlayerActionsFlag) || (!isPlayer && !manager.allowEnemyActionsFlag))
        {
            return false;
        }
        if (cardState != CardStateOptions.inPlay && cardState != CardStateOptions.inPlayAttacking)
        {
            return false;
        }
        PlayerManager playerManagerForActiveAbility = isPlayer ? manager.playerManager : manager.enemyManager;

        if (activeAbilityCost > playerManagerForActiveAbility.GetUnusedMana())
        {
            return false;
        }
        if ((manager.GetUIState() != UIstateOptions.normalBattle) && (manager.GetUIState() != UIstateOptions.targetedActiveAbility) && (manager.GetUIState() != UIstateOptions.minionAttacking))
        {
            return false;
        }

        return canAct;
    }

    /// <summary>
    /// Runs at every turn start, for both sides. playerTurn tells whose turn begins, and isPlayer
    /// tells which side owns this card. It clears summon sickness and the attack count, recomputes
    /// canAct, ages the root and the effects, then hands off to the card logic and, for heroes, the
    /// hero trait.
    /// </summary>
    public void OnTurnStart(bool playerTurn)
    {
        if (cardType == CardTypeOptions.hero)
        {
            Debug.Log("Called OnTurnStart for warlord " + cardName);
        }
        summonSickness = false;
        summonSicknessAnim.SetActive(false);
        attacksThisTurn = 0;
        ActivateMinion(playerTurn);
        // Root handling: Ensnare sets root together with waitToMissRootedTurn. At the owner's next
        // turn start the wait flag clears but root stays, so ActivateMinion (already run above)
        // leaves canAct false. Root then ends at the following turn start. Example: a unit rooted
        // during the enemy turn cannot act on its owner's next turn and is freed when the enemy's
        // turn begins.
        if (root)
        {
            if (!waitToMissRootedTurn)
            {
                root = false;
            }

        }
        if (root && waitToMissRootedTurn && playerTurn == isPlayer)
        {
            waitToMissRootedTurn = false;
        }
        rootFrame.gameObject.SetActive(root);

        // Effects tied to a living enchanting card end at the start of that card's owner's turn
        // when marked untilPlayerTurnStart. Those marked untilFollowingPlayerTurnStart become
        // end-of-turn effects instead, so they last through that turn. Effects with no enchanting
        // card meet both conditions at the start of this card's owner's turn. Removals are queued
        // as BattleActions, so the list is not changed during this loop.
        for (int c = 0; c < activeEffects.Count; c++)
        {
            if ((activeEffects[c].untilPlayerTurnStart && activeEffects[c].enchantingCard != null && playerTurn == activeEffects[c].enchantingCard.isPlayer)
                || (activeEffects[c].enchantingCard == null && playerTurn == isPlayer))
            {
                BattleAction action = new BattleAction()
                {
                    actionType = BattleActionType.removeEffect,
                    targetCard = this,
                    cardEffect = activeEffects[c]
                };

                manager.AddAutoActionToQueue(action, manager.globalVars.instantPriority);
            }

            if ((activeEffects[c].untilFollowingPlayerTurnStart && activeEffects[c].enchantingCard != null && playerTurn == activeEffects[c].enchantingCard.isPlayer)
                || (activeEffects[c].enchantingCard == null && playerTurn == isPlayer))
            {
                activeEffects[c].untilFollowingPlayerTurnStart = false;
                activeEffects[c].untilEndOfTurn = true;

            }
        }

        // A disenchanted card skips its own turn-start logic. A hero always runs its hero trait,
        // even when disenchanted.
        if (!disenchanted)
        {
            rawCardData.OnTurnStart(manager, this, playerTurn);
        }
        if (cardType == CardTypeOptions.hero)
        {
            manager.GetHeroTrait(isPlayer).OnTurnStart(manager, this, playerTurn);
        }
    }

    /// <summary>
    /// Marks a hand card playable or not, and lights it only for the local player. Cards already
    /// being played or waiting to be played are never marked playable. Activating a card that is
    /// not in the hand logs an error but still goes ahead.
    /// </summary>
    public void ActivateCard(bool activateY)
    {
        if (activateY && !IsInHand())
        {
            Debug.LogError("Trying to activate card that is not in hand " + cardName + ", state: " + cardState.ToString());
        }
        canBePlayed = activateY;
        if (cardState == CardStateOptions.inHandPlaying || cardState == CardStateOptions.waitingToBePlayed)
        {
            canBePlayed = false;
        }
        if (isPlayer && canBePlayed)
        {
            cardLight.color = manager.cardSprites.cardPlayableColor;
            cardLight.gameObject.SetActive(true);
        }
        else
        {
            cardLight.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Places the hero directly on the field at its final spot and scale. It takes the in-play
    /// collider and the Elements layer at order 0, and records pos as its resting position for
    /// attack returns.
    /// </summary>
    public void SetAsHero(Vector2 pos, Vector3 newScale)
    {
        cardState = CardStateOptions.inPlay;
        SetObjectVisibility(cardState);
        transform.position = pos;
        transform.localScale = newScale;
        originalPosInPlay = pos;
        SetColliderNotInHand();
        SetSortingLayer("Elements");
        SetSortingOrder(0);
    }

    /// <summary>
    /// Any index outside activeAbilities, such as -1, leaves the warlord with no active ability.
    /// Otherwise the index and its mana cost are cached. Example: index 1 with two abilities
    /// selects the second ability and its cost.
    /// </summary>
    public void SetupWarlordActiveAbility(int abilityChosenIndex)
    {
        Debug.Log("$$$$$ SetupWarlordActiveAbility for player " + isPlayer + ", index " + abilityChosenIndex);
        if (abilityChosenIndex < 0 || abilityChosenIndex >= rawCardData.activeAbilities.Count)
        {
            Debug.Log("Selecting NO ACTIVE WARLORD ABILITY for player " + isPlayer);
            hasActiveAbility = false;

            return;
        }

        hasActiveAbility = true;
        activeAbilityChosen = abilityChosenIndex;
        activeAbilityCost = rawCardData.activeAbilities[abilityChosenIndex].manaCost;
    }

    /// <summary>
    /// Stacks deck cards face down, shifted left by inDeckOffsetPerCard per index. Their sorting
    /// order is index + 11, so higher indices draw above lower ones. Example: index 3 with an
    /// offset of 0.02 sits 0.06 left of pos, at order 14 (band base 150). The collider is zeroed,
    /// so deck cards take no clicks.
    /// </summary>
    public void SetAsDeck(Vector2 pos, Vector3 newScale, int indexInDeck)
    {
        cardState = CardStateOptions.inDeck;
        SetObjectVisibility(cardState);
        float offset = indexInDeck * manager.globalVars.inDeckOffsetPerCard;
        transform.position = new Vector2(pos.x - offset, pos.y);
        transform.rotation = Quaternion.Euler(Vector3.zero);
        transform.localScale = newScale;
        SetSortingLayer("Elements");
        SetSortingOrder(indexInDeck + 11);
        SetColliderNotInHand();
    }

    /// <summary>
    /// Gives each card its own band of ten orders starting at (newOrder + 1) × 10, with every part
    /// at a fixed offset inside the band. The art sits at +1, the unit frame at +2, the frame at
    /// +3, the texts at +7 to +9, the card back at +10 and +11, and the damage and heal popups at
    /// +10 to +12. Example: newOrder 2 gives base 30, art at 31, frame at 33 and card back at 40.
    /// </summary>
    public void SetSortingOrder(int newOrder)
    {
        int layerIncrease = (newOrder + 1) * 10;
        cardImage.sortingOrder = layerIncrease + 1;
        placeholderArt.sortingOrder = layerIncrease + 5;

        cardFrame.sortingOrder = layerIncrease + 3;
        cardFrameOver.sortingOrder = layerIncrease + 4;

        minionFrame.sortingOrder = layerIncrease + 2;
        healthFrame.sortingOrder = layerIncrease + 5;
        attackFrame.sortingOrder = layerIncrease + 5;
        manaIcon.sortingOrder = layerIncrease + 4;

        nameText.sortingOrder = layerIncrease + 7;
        costText.sortingOrder = layerIncrease + 8;
        descText.sortingOrder = layerIncrease + 9;
        healthText.sortingOrder = layerIncrease + 8;
        attackText.sortingOrder = layerIncrease + 8;

        cardBack.sortingOrder = layerIncrease + 10;
        cardBackIcon.sortingOrder = layerIncrease + 11;

        rarityIcon.sortingOrder = layerIncrease + 7;
        eraIcon.sortingOrder = layerIncrease + 6;
        racePlaque.sortingOrder = layerIncrease + 5;
        raceText.sortingOrder = layerIncrease + 7;

        minionLight.sortingOrder = layerIncrease + 4;
        // The attack ring sits one below the band base, under every other part of the card.
        canAttackAnim.sortingOrder = layerIncrease + -1;
        canAbilityAnim.sortingOrder = layerIncrease + 0;
        cardLight.sortingOrder = layerIncrease + 5;

        damageIcon.sortingOrder = layerIncrease + 11;
        damageText.sortingOrder = layerIncrease + 12;

        abilityIcon.sortingOrder = layerIncrease + 8;
        abilityIcon2.sortingOrder = layerIncrease + 8;
        abilityIcon3.sortingOrder = layerIncrease + 8;
        taintedFrame.sortingOrder = layerIncrease + 4;
        activeAbilityFrame.sortingOrder = layerIncrease + 5;
        cantAttackFrame.sortingOrder = layerIncrease + 4;
        blockIcon.sortingOrder = layerIncrease + 6;
        flyingFrame.sortingOrder = layerIncrease + 0;
        rootFrame.sortingOrder = layerIncrease + 2;
        // The covert frame takes whatever order the tainted frame has, so the two overlay each
        // other at the same depth.
        covertFrame.sortingOrder = taintedFrame.sortingOrder;
        enchantedAura.sortingOrder = layerIncrease + 9;
        stealthAnim.sortingOrder = layerIncrease + 7;

        healText.sortingOrder = layerIncrease + 12;
        healIcon.sortingOrder = layerIncrease + 11;
        healbgLight.sortingOrder = layerIncrease + 10;
        activeAbilityAnim.sortingOrder = layerIncrease + 3;
    }

    /// <summary>
    /// Moves the card's renderers to one sorting layer. Sprites and particle renderers take the
    /// layer name, while the placeholder mesh and the TextMeshPro texts take the numeric ID from
    /// the switch. A name other than the four listed leaves those ID-based parts at ID 0 while the
    /// sprites take the name.
    /// </summary>
    public void SetSortingLayer(string layerName)
    {
        int unityLayerID = 0;
        switch (layerName)
        {
            case "Background": unityLayerID = BackgroundLayerID; break;
            case "Elements": unityLayerID = ElementsLayerID; break;
            case "Hand": unityLayerID = HandLayerID; break;
            case "GameFX": unityLayerID = GameFXLayerID; break;
        }

        cardImage.sortingLayerName = layerName;
        placeholderArt.gameObject.GetComponent<MeshRenderer>().sortingLayerID = unityLayerID;

        cardFrame.sortingLayerName = layerName;
        cardFrameOver.sortingLayerName = layerName;
        minionFrame.sortingLayerName = layerName;
        healthFrame.sortingLayerName = layerName;
        attackFrame.sortingLayerName = layerName;
        manaIcon.sortingLayerName = layerName;

        nameText.sortingLayerID = unityLayerID;
        descText.sortingLayerID = unityLayerID;
        costText.sortingLayerID = unityLayerID;
        attackText.sortingLayerID = unityLayerID;
        healthText.sortingLayerID = unityLayerID;
        raceText.sortingLayerID = unityLayerID;
        damageText.sortingLayerID = unityLayerID;
        healText.sortingLayerID = unityLayerID;

        cardBack.sortingLayerName = layerName;
        cardBackIcon.sortingLayerName = layerName;

        rarityIcon.sortingLayerName = layerName;
        eraIcon.sortingLayerName = layerName;
        racePlaque.sortingLayerName = layerName;
        minionLight.sortingLayerName = layerName;
        canAttackAnim.sortingLayerName = layerName;
        canAbilityAnim.sortingLayerName = layerName;
        cardLight.sortingLayerName = layerName;

        damageIcon.sortingLayerName = layerName;

        abilityIcon.sortingLayerName = layerName;
        abilityIcon2.sortingLayerName = layerName;
        abilityIcon3.sortingLayerName = layerName;
        taintedFrame.sortingLayerName = layerName;
        activeAbilityFrame.sortingLayerName = layerName;
        cantAttackFrame.sortingLayerName = layerName;
        blockIcon.sortingLayerName = layerName;
        flyingFrame.sortingLayerName = layerName;
        rootFrame.sortingLayerName = layerName;
        covertFrame.sortingLayerName = layerName;
        enchantedAura.sortingLayerName = layerName;
        stealthAnim.sortingLayerName = layerName;

        healIcon.sortingLayerName = layerName;
        healbgLight.sortingLayerName = layerName;
        activeAbilityAnim.sortingLayerName = layerName;
    }

    /// <summary>
    /// Rebuilds what shows for a given state. The back shows for enemy cards in the hand (including
    /// just created ones) and for every deck card. The front shows otherwise, except in the
    /// cemetery or when removed from the game. The frame, name, cost and text need the front and
    /// any state other than inPlay, so a unit on the field shows only its art and unit frame. Every
    /// status frame, icon and popup is switched off, so traits must be shown again afterwards.
    /// </summary>
    private void SetObjectVisibility(CardStateOptions newState)
    {
        bool cardBackY = ((newState == CardStateOptions.inHand && !isPlayer)
            || (newState == CardStateOptions.inHandJustCreated && !isPlayer) || newState == CardStateOptions.inDeck);
        bool cardFrontY = (!cardBackY && newState != CardStateOptions.removedFromGame && newState != CardStateOptions.inCemetery);

        cardBack.gameObject.SetActive(cardBackY);
        cardBackIcon.gameObject.SetActive(cardBack.gameObject.activeSelf);

        cardImage.gameObject.SetActive(cardFrontY);
        cardFrame.gameObject.SetActive(cardFrontY && !(newState == CardStateOptions.inPlay));
        cardFrameOver.gameObject.SetActive(cardFrame.gameObject.activeSelf);

        minionFrame.gameObject.SetActive(cardFrontY && SupportMethods.IsUnitType(cardType));
        healthFrame.gameObject.SetActive(minionFrame.gameObject.activeSelf);
        attackFrame.gameObject.SetActive(minionFrame.gameObject.activeSelf);

        nameText.gameObject.SetActive(cardFrame.gameObject.activeSelf);
        costText.gameObject.SetActive(cardFrame.gameObject.activeSelf);
        // The description shows only when GetDescText returns something, so cards with no text
        // keep an empty frame area.
        descText.gameObject.SetActive(cardFrame.gameObject.activeSelf && !string.IsNullOrEmpty(GetDescText()));
        healthText.gameObject.SetActive(minionFrame.gameObject.activeSelf);
        attackText.gameObject.SetActive(minionFrame.gameObject.activeSelf);

        minionLight.gameObject.SetActive(false);
        canAttackAnim.gameObject.SetActive(false);
        canAbilityAnim.gameObject.SetActive(false);


        // The playable light follows canBePlayed, as last set by ActivateCard.
        cardLight.gameObject.SetActive(cardFrame.gameObject.activeSelf && canBePlayed);
        manaIcon.gameObject.SetActive(cardFrame.gameObject.activeSelf);

        rarityIcon.gameObject.SetActive(cardFrame.gameObject.activeSelf);
        eraIcon.gameObject.SetActive(cardFrame.gameObject.activeSelf);
        racePlaque.gameObject.SetActive(cardFrame.gameObject.activeSelf && SupportMethods.ShowRacePlaque(rawCardData));
        raceText.gameObject.SetActive(cardFrame.gameObject.activeSelf && SupportMethods.ShowRacePlaque(rawCardData));

        damageText.gameObject.SetActive(false);
        damageIcon.gameObject.SetActive(false);

        abilityIcon.gameObject.SetActive(false);
        abilityIcon2.gameObject.SetActive(false);
        abilityIcon3.gameObject.SetActive(false);
        taintedFrame.gameObject.SetActive(false);
        activeAbilityFrame.gameObject.SetActive(false);
        cantAttackFrame.gameObject.SetActive(false);
        blockIcon.gameObject.SetActive(false);
        flyingFrame.gameObject.SetActive(false);
        rootFrame.gameObject.SetActive(false);
        covertFrame.gameObject.SetActive(false);
        enchantedAura.gameObject.SetActive(false);
        stealthAnim.gameObject.SetActive(false);

        healText.gameObject.SetActive(false);
        activeAbilityAnim.gameObject.SetActive(false);

        // The placeholder label shows on the bare art only, that is, when the art is visible but
        // the name text is not, which is the case for a unit on the field.
        placeholderArt.gameObject.SetActive(cardImage.gameObject.activeSelf && rawCardData.placeholderArt && GameStaticData.showPlaceholderSign && !nameText.gameObject.activeSelf);

        mulliganIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sizes the click collider by state. It is zeroed in the deck and the cemetery, uses the
    /// enemy-card size during the mulligan, and the full shown-card size while enlarged from the
    /// hand. It is disabled when removed from the game. Any other state, including the in-play
    /// states, gets the in-play size and offset.
    /// </summary>
    public void SetColliderNotInHand()
    {
        switch (cardState)
        {
            case CardStateOptions.inDeck:
                cardCollider.size = Vector2.zero; break;
            case CardStateOptions.inMulliganDiscarded:
                cardCollider.size = manager.globalVars.enemyColliderTotalSize;
                cardCollider.offset = manager.globalVars.enemyColliderTotalCenter;
                break;
            case CardStateOptions.inMulliganSelected:
                cardCollider.size = manager.globalVars.enemyColliderTotalSize;
                cardCollider.offset = manager.globalVars.enemyColliderTotalCenter;
                break;
            case CardStateOptions.inCemetery:
                cardCollider.size = Vector2.zero; break;
            case CardStateOptions.inHandShowing:
                cardCollider.size = manager.globalVars.inHandColliderTotalSize;
                cardCollider.offset = manager.globalVars.inHandColliderTotalCenter;
                break;
            case CardStateOptions.removedFromGame:
                cardCollider.enabled = false;
                break;
            default: // inPlay
                cardCollider.size = manager.globalVars.inPlayColliderSize;
                cardCollider.offset = manager.globalVars.inPlayColliderCenter;
                break;
        }
    }

    /// <summary>
    /// Enemy hand cards share one fixed collider. A player hand card's collider width and x offset
    /// depend on hand size: 6 to 10 cards each read their own values from globalVars, and any other
    /// count uses the full in-hand width. The height and y offset stay the same. The hand size is
    /// stored for StopShowingCardInHand.
    /// </summary>
    public void SetColliderInHand(int handSize)
    {
        if (!isPlayer)
        {
            cardCollider.size = manager.globalVars.enemyColliderTotalSize;
            cardCollider.offset = manager.globalVars.enemyColliderTotalCenter;

            return;
        }

        lastCardsInHandCount = handSize;

        float xSize, xOffset;

        switch (handSize)
        {
            case 6:
                xSize = manager.globalVars.hand6cardsColliderXsize;
                xOffset = manager.globalVars.hand6cardsColliderXOffset;
                break;
            case 7:
                xSize = manager.globalVars.hand7cardsColliderXsize;
                xOffset = manager.globalVars.hand7cardsColliderXOffset;
                break;
            case 8:
                xSize = manager.globalVars.hand8cardsColliderXsize;
                xOffset = manager.globalVars.hand8cardsColliderXOffset;
                break;
            case 9:
                xSize = manager.globalVars.hand9cardsColliderXsize;
                xOffset = manager.globalVars.hand9cardsColliderXOffset;
                break;
            case 10:
                xSize = manager.globalVars.hand10cardsColliderXsize;
                xOffset = manager.globalVars.hand10cardsColliderXOffset;
                break;
            default: // < 6
                xSize = manager.globalVars.inHandColliderTotalSize.x;
                xOffset = manager.globalVars.inHandColliderTotalCenter.x;
                break;
        }

        cardCollider.size = new Vector2(xSize, manager.globalVars.inHandColliderTotalSize.y);
        cardCollider.offset = new Vector2(xOffset, manager.globalVars.inHandColliderTotalCenter.y);
    }

    /// <summary>
    /// Only records the new resting position and straightens the card. The card is not moved here;
    /// later attack and hit animations return to this spot.
    /// </summary>
    public void UpdateMinionInPlayPosition(Vector2 pos)
    {
        originalPosInPlay = pos;
        transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Coroutine that moves a deck card to its hand spot. It logs an error and stops if the card is
    /// not in the deck. Player cards flip face up during the move, and enemy cards stay face down.
    /// It yields until the move's FinishedAnim.
    /// </summary>
    public IEnumerator DrawCard(Vector2 pos, Vector3 newScale, float timeToDraw)
    {
        if (cardState != CardStateOptions.inDeck)
        {
            Debug.LogError("Trying to draw card " + cardName + " but it is already in " + cardState);
            yield break;
        }

        if (isPlayer)
        {
            manager.PlaySound(BattleSounds.DrawCard);
        }

        // The state changes before the flip starts, because the flip's midpoint calls
        // SetObjectVisibility with the current state to show the hand face.
        cardState = CardStateOptions.inHand;
        if (isPlayer)
        {
            TurnCardAround(timeToDraw, 0);
        }
        else
        {
            SetObjectVisibility(cardState);
        }

        animFlag = true;
        transform.DOScale(newScale, timeToDraw).SetEase(Ease.OutQuart);
        transform.DOMove(pos, timeToDraw).SetEase(Ease.OutQuart).OnComplete(FinishedAnim);

        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Flips the card in two quarter-time halves. It first rotates to 90° on Y, edge-on, after the
    /// delay. FinishCardDrawRotation then refreshes visibility for cardState and rotates back to
    /// 0°. Example: timeToDraw 0.8 with no delay gives two 0.2 s rotations, done halfway through a
    /// 0.8 s move.
    /// </summary>
    public void TurnCardAround(float timeToDraw, float delay)
    {
        transform.DORotate(new Vector3(0, 90, 0), timeToDraw / 4, RotateMode.Fast).SetEase(Ease.Linear).SetDelay(delay).OnComplete(() =>
        {
            FinishCardDrawRotation(timeToDraw, delay);
        });
    }
    private void FinishCardDrawRotation(float timeToDraw, float delay)
    {
        SetObjectVisibility(cardState);
        transform.DORotate(new Vector3(0, 0, 0), timeToDraw / 4, RotateMode.Fast).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Mirror of DrawCard. The state becomes inDeck before the flip, so a player card turns face
    /// down at the midpoint. A card already in the deck only logs an error.
    /// </summary>
    public IEnumerator ReturnToDeckAnim(Vector2 pos, Vector3 newScale, float timeToMove)
    {
        if (cardState == CardStateOptions.inDeck)
        {
            Debug.LogError("Trying to return to deck, but it's already there " + cardName);
            yield break;
        }

        cardState = CardStateOptions.inDeck;

        if (isPlayer)
        {
            TurnCardAround(timeToMove, 0);
        }
        else
        {
            SetObjectVisibility(cardState);
        }

        animFlag = true;
        transform.DOScale(newScale, timeToMove).SetEase(Ease.OutQuart);
        transform.DOMove(pos, timeToMove).SetEase(Ease.OutQuart).OnComplete(FinishedAnim);

        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Animates a card created during the battle into the hand. It uses the Hand layer at order 11,
    /// and moves, rotates and scales it together; only the scale tween signals FinishedAnim. The
    /// state stays inHandJustCreated until the wait ends, so IsInHand is true throughout but the
    /// checks that need plain inHand skip the card.
    /// </summary>
    public IEnumerator CreateCardInGame(Vector3 newScale, Vector3 newPosition, Vector3 newRotation, float timeToDraw)
    {
        Debug.Log("CreateCardInGame " + cardName + " for player " + isPlayer);

        cardState = CardStateOptions.inHandJustCreated;
        SetSortingLayer("Hand");
        SetObjectVisibility(cardState);
        SetSortingOrder(11);

        animFlag = true;
        transform.DOMove(newPosition, timeToDraw).SetEase(Ease.OutQuart);
        transform.DORotate(newRotation, timeToDraw, RotateMode.Fast).SetEase(Ease.OutQuart);
        transform.DOScale(newScale, timeToDraw).SetEase(Ease.OutQuart).OnComplete(FinishedAnim);

        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }

        cardState = CardStateOptions.inHand;
    }

    /// <summary>
    /// Sets the card to be kept or discarded in the mulligan and gives it the enemy-sized collider
    /// that SetColliderNotInHand uses for both mulligan states.
    /// </summary>
    public void SetStateAsMulligan(bool toBeDiscarded = false)
    {
        cardState = toBeDiscarded ? CardStateOptions.inMulliganDiscarded : CardStateOptions.inMulliganSelected;
        SetColliderNotInHand();
    }

    public void SetStateInHand()
    {
        cardState = CardStateOptions.inHand;
    }

    /// <summary>
    /// Includes inactive children, so every part of the card moves to newLayer even when hidden.
    /// </summary>
    public void ChangeLayer(int newLayer)
    {
        Transform[] allChildren = gameObject.GetComponentsInChildren<Transform>(true);
        foreach (Transform childTransform in allChildren)
        {
            childTransform.gameObject.layer = newLayer;
        }
    }

    /// <summary>
    /// Turns a unit on the field back into a hand card. It switches to the Hand layer with full
    /// visibility, plays a 10% scale bump whose completion calls FinishedAnim, and puts back the
    /// in-hand frame. DissolveMinionCard with dissolveY false fades the face back to full alpha and
    /// calls ActivateCard(true). In-play effect objects are destroyed, then it waits for the fade
    /// plus 0.1 s and for animFlag before settling in inHand.
    /// </summary>
    public IEnumerator TransformUnitInPlayToCard()
    {
        SetSortingLayer("Hand");
        cardState = CardStateOptions.inHandJustCreated;
        SetObjectVisibility(cardState);
        SetSortingOrder(11);
        transform.DOScale(transform.localScale * 1.1f, 0.2f).SetEase(Ease.OutQuart).OnComplete(FinishedAnim);
        yield return StartCoroutine(TransformMinionFrame(false, true));

        float timeToDissolve = 0.3f;

        DissolveMinionCard(timeToDissolve, false);

        StopAnimsInPlay();

        yield return new WaitForSeconds(timeToDissolve + 0.1f);

        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }
        cardState = CardStateOptions.inHand;
    }

    public void FinishedAnim()
    {
        animFlag = false;
    }

    /// <summary>
    /// Shows an enemy card in the center, then starts the same field or dissolve animation that a
    /// player's card uses, and waits one more step of 0.6 s.
    /// </summary>
    public IEnumerator PlayEnemyCard()
    {
        Debug.Log("Playing enemy card: " + cardName);

        float stepTime = 0.6f;

        yield return StartCoroutine(ShowCardInCenter(stepTime));

        cardState = CardStateOptions.inHandPlaying;

        MoveIntoFieldFromHand();

        yield return new WaitForSeconds(stepTime);
    }

    /// <summary>
    /// Lifts the card 4 units (up for the player, down for the enemy) on the GameFX layer and
    /// scales it to the moving size. An enemy card flips after stepTime, so it is face up at 1.5 ×
    /// stepTime, and its move also starts after stepTime. A player card moves and straightens at
    /// once. It waits at least 3 × stepTime, then for animFlag.
    /// </summary>
    public IEnumerator ShowCardInCenter(float stepTime)
    {
        Debug.Log("Showing in center: " + cardName);

        cardState = CardStateOptions.inHandMoving;

        SetSortingLayer("GameFX");

        transform.DOScale(Vector3.one * manager.globalVars.cardInHandMovingScale, stepTime).SetEase(Ease.OutQuart);

        Vector2 targetPos = isPlayer ? (Vector2)transform.position + 4 * Vector2.up : (Vector2)transform.position - 4 * Vector2.up;

        if (!isPlayer)
        {
            TurnCardAround(stepTime, stepTime);

            transform.DORotate(new Vector3(), stepTime / 2, RotateMode.Fast).SetDelay(stepTime / 2);
            transform.DOMove(targetPos, manager.globalVars.timeToScaleIntoMoving).SetEase(Ease.OutQuad).SetDelay(stepTime).OnComplete(FinishedAnim);
        }
        else
        {
            transform.DORotate(new Vector3(), stepTime / 2, RotateMode.Fast);
            transform.DOMove(targetPos, stepTime).SetEase(Ease.OutQuad).OnComplete(FinishedAnim);
        }

        yield return new WaitForSeconds(stepTime * 3);

        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Clears the in-play effects, fades the whole card out over timeToDissolveMinionCard (plus the
    /// spell effect for spells), and only then adds it to the cemetery.
    /// </summary>
    public IEnumerator SendToCemetery()
    {
        Debug.Log("Sending to cemetery: " + cardName);
        StopAnimsInPlay();
        object[] parms = new object[] { manager.globalVars.timeToDissolveMinionCard, true };
        yield return StartCoroutine(DissolveWholeCard(parms));
        GoToCemetery();
    }

    /// <summary>
    /// Destroy sequence: a disenchant effect, 15% growth over twice the minion dissolve time, then
    /// the face parts fade to 0 over 0.3 s and the card goes to the cemetery after a further 0.45
    /// s. The description fades only if there is one. Unit parts fade for unit types, and race
    /// parts for spells whose type is not plain Spell.
    /// </summary>
    public IEnumerator DestroyCard()
    {
        Debug.Log("Destroying card & sending to cemetery: " + cardName);

        Instantiate(manager.cardSprites.disenchantAnim.gameObject, cardImage.transform.position, Quaternion.identity);
        transform.DOScale(Vector3.one * 1.15f, manager.globalVars.timeToDissolveMinionCard * 2);
        yield return new WaitForSeconds(manager.globalVars.timeToDissolveMinionCard * 2);

        float newAlpha = 0;
        float timeToDissolve = 0.3f;

        cardFrame.DOFade(newAlpha, timeToDissolve);
        cardFrameOver.DOFade(newAlpha, timeToDissolve);
        cardImage.DOFade(newAlpha, timeToDissolve);
        costText.DOFade(newAlpha, timeToDissolve);
        nameText.DOFade(newAlpha, timeToDissolve);

        if (!String.IsNullOrEmpty(GetDescText()))
        {
            descText.DOFade(newAlpha, timeToDissolve);
        }

        rarityIcon.DOFade(newAlpha, timeToDissolve);
        eraIcon.DOFade(newAlpha, timeToDissolve);
        manaIcon.DOFade(newAlpha, timeToDissolve);
        cardLight.DOFade(newAlpha, timeToDissolve);

        if (SupportMethods.IsUnitType(cardType))
        {
            minionFrame.DOFade(newAlpha, timeToDissolve);
            healthFrame.DOFade(newAlpha, timeToDissolve);
            attackFrame.DOFade(newAlpha, timeToDissolve);
            racePlaque.DOFade(newAlpha, timeToDissolve);
            healthText.DOFade(newAlpha, timeToDissolve);
            attackText.DOFade(newAlpha, timeToDissolve);
            raceText.DOFade(newAlpha, timeToDissolve);
        }

        if ((cardType == CardTypeOptions.targetedSpell || cardType == CardTypeOptions.nonTargetSpell) && spellType != SpellTypeOptions.Spell)
        {
            racePlaque.DOFade(newAlpha, timeToDissolve);
            raceText.DOFade(newAlpha, timeToDissolve);
        }

        StopAnimsInPlay();
        yield return new WaitForSeconds(timeToDissolve * 1.5f);

        GoToCemetery();
    }

    /// <summary>
    /// Desktop hover preview. Unity calls OnMouseOver every frame while the pointer is over the
    /// collider, so mouseDownLock keeps ShowCardInHand from running more than once per hover. On
    /// mobile, OnMouseDown opens the preview instead.
    /// </summary>
    private void OnMouseOver()
    {
        if (manager.CanDisplayHandCard(this) && !mouseDownLock && !manager.IsMobilePlatform())
        {
            mouseDownLock = true;
            ShowCardInHand();
        }
    }

    /// <summary>
    /// Leaving the card ends any long press. An enlarged hand card drops back into the hand.
    /// </summary>
    private void OnMouseExit()
    {
        mouseDownLock = false;
        inPlayClickFlag = false;
        if (cardState == CardStateOptions.inHandShowing)
        {
            StopShowingCardInHand();
        }
    }

    /// <summary>
    /// Shared by hover and tap so that either opens the hand preview only once. Mouse-up and
    /// pointer exit release it.
    /// </summary>
    private bool mouseDownLock;

    /// <summary>
    /// Handles a press in any state. It can open the tap preview on mobile, show the enemy hand
    /// size for an enemy hand card, start a long press and selection for a unit in play, or toggle
    /// the mulligan choice for a player card. The press point is stored so that OnMouseDrag can
    /// tell a drag from a click.
    /// </summary>
    private void OnMouseDown()
    {
        if (!mouseDownLock && manager.IsMobilePlatform() && manager.CanDisplayHandCard(this))
        {
            mouseDownLock = true;
            ShowCardInHand();
        }
        if (cardState == CardStateOptions.inHand && !isPlayer)
        {
            manager.ShowEnemyHandSize();
        }
        if (cardState == CardStateOptions.inPlay)
        {
            inPlayClickFlag = true;
            inPlayClickTime = Time.time;
            selectedFlag = true;
        }

        // Keep-to-discard and discard-to-keep are two separate ifs checked in order. The first one
        // that fires sets inMulliganClickFlag, which stops the second from undoing it in the same
        // press and ignores later presses until mouse-up.
        if ((manager.GetUIState() == UIstateOptions.mulligan) && cardState == CardStateOptions.inMulliganSelected && !inMulliganClickFlag && isPlayer)
        {
            inMulliganClickFlag = true;
            cardState = CardStateOptions.inMulliganDiscarded;

            mulliganIcon.gameObject.SetActive(true);
            manager.PlaySound(BattleSounds.SelectCard);
            Debug.Log(cardName + " is now set to be discarded");
        }

        if ((manager.GetUIState() == UIstateOptions.mulligan) && cardState == CardStateOptions.inMulliganDiscarded && !inMulliganClickFlag && isPlayer)
        {
            inMulliganClickFlag = true;
            cardState = CardStateOptions.inMulliganSelected;

            mulliganIcon.gameObject.SetActive(false);
            manager.PlaySound(BattleSounds.SelectCard);
            Debug.Log(cardName + " is set to be kept");
        }
        lastClickPos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    /// <summary>
    /// Unity calls this only when the button is released over the same collider that was pressed.
    /// It opens the active ability display for the player's own unit in play during battle.
    /// </summary>
    private void OnMouseUpAsButton()
    {
        if (hasActiveAbility && isPlayer && IsInPlay() && manager.IsDuringBattle(false))
        {
            manager.DisplayActiveAbility(this);
        }
    }

    private Vector2 lastClickPos;

    /// <summary>
    /// A drag starts an attack only once the pointer is more than about 0.45 world units from the
    /// press point (squared distance 0.2), so a click with slight movement stays a click. The drag
    /// must also pass CanAttackNow and the manager's attack check.
    /// </summary>
    private void OnMouseDrag()
    {
        if (((Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition) - lastClickPos).sqrMagnitude > 0.2f)
        {
            if (CanAttackNow() && isPlayer && manager.CanAttackCard(this, true))
            {
                SetupAttack();
            }
        }
    }

    /// <summary>
    /// Clears every press flag, so long press, selection and mulligan toggling all restart with the
    /// next press.
    /// </summary>
    private void OnMouseUp()
    {
        mouseDownLock = false;
        inPlayClickFlag = false;
        inMulliganClickFlag = false;
        selectedFlag = false;
    }

    /// <summary>
    /// Enlarges a hand card so it can be read. It notifies the manager, saves the position and
    /// rotation, raises the card to a fixed height above the hand (plus an aspect-adjusted extra),
    /// straightens and scales it, and puts it on the GameFX layer. The ability panel is placed
    /// beside the card: by the offset to its right when the card's x is negative and to its left
    /// otherwise, for a positive displayAbilitiesXOffset.
    /// </summary>
    private void ShowCardInHand()
    {
        manager.DisplayCardInHand(this);
        // The state must be inHandShowing before SetColliderNotInHand, which picks the enlarged
        // collider from it.
        cardState = CardStateOptions.inHandShowing;
        manager.PlaySound(BattleSounds.SelectCard);
        originalPosInHand = transform.position;
        float newY = manager.GetPlayerHand(isPlayer).transform.position.y + manager.globalVars.cardInHandShownHeight
            + manager.globalVars.cardInHandShownExtraHeightAdj * GameStaticData.aspectAdjustNorm;
        transform.position = new Vector3(transform.position.x, newY, transform.position.z);
        originalRotInHand = transform.rotation;
        transform.rotation = Quaternion.Euler(Vector3.zero);
        transform.localScale = manager.DeviceVariables().cardInHandShownScale * Vector3.one;

        SetSortingLayer("GameFX");

        SetColliderNotInHand();

        float xOffsetForDisplayedAbilities = transform.position.x < 0 ? manager.DeviceVariables().displayAbilitiesXOffset
            : -manager.DeviceVariables().displayAbilitiesXOffset;

        manager.cardToDisplayAbilities.transform.position = new Vector2(transform.position.x + xOffsetForDisplayedAbilities,
            transform.position.y + manager.DeviceVariables().displayAbilitiesYOffset);
        manager.cardToDisplayAbilities.gameObject.SetActive(true);
        manager.cardToDisplayAbilities.DisplayCardAbilities(this, descText.transform.position, manager.ShowTutorialCardDescTip());
    }
    /// <summary>
    /// Restores the saved position and rotation and the in-hand scale; enemy cards are also scaled
    /// by enemyUnitsScaleRatio. The card goes back to the Hand layer and inHand, the ability panel
    /// is hidden, and the collider is rebuilt from the last hand size.
    /// </summary>
    public void StopShowingCardInHand()
    {
        transform.position = originalPosInHand;
        transform.rotation = originalRotInHand;
        transform.localScale = isPlayer ? (Vector3.one * manager.globalVars.inHandCardScale) : (Vector3.one * manager.globalVars.inHandCardScale * manager.globalVars.enemyUnitsScaleRatio);
        SetSortingLayer("Hand");

        cardState = CardStateOptions.inHand;
        manager.cardToDisplayAbilities.gameObject.SetActive(false);
        SetColliderInHand(lastCardsInHandCount);
    }

    /// <summary>
    /// Hands the drag to the manager with the pointer position, shrinks the card to the moving
    /// scale and hides the ability panel.
    /// </summary>
    private void StartMovingFromHand(Vector2 clickPos)
    {
        cardState = CardStateOptions.inHandMoving;
        manager.PlaySound(BattleSounds.MoveCardIntoBattle);
        manager.StartMovingCardInHand(this, clickPos);
        transform.DOScale(Vector3.one * manager.globalVars.cardInHandMovingScale, manager.globalVars.timeToScaleIntoMoving);
        manager.cardToDisplayAbilities.gameObject.SetActive(false);
    }

    /// <summary>
    /// The aura is parented to the cost text on the GameFX layer, one order below the text, so it
    /// glows behind the number.
    /// </summary>
    public void ShowManaCostAura()
    {
        GameObject cost = Instantiate(manager.battleAnims.manaCostAura, costText.transform.position, Quaternion.identity) as GameObject;
        cost.transform.SetParent(costText.transform);
        ParticleSystemRenderer particle = cost.GetComponent<ParticleSystemRenderer>();
        particle.sortingLayerID = GameFXLayerID;
        particle.sortingOrder = costText.sortingOrder - 1;
    }

    /// <summary>
    /// Restores a unit that goes back to the hand to its printed values. All effects and in-play
    /// effect objects are dropped; then, for unit types, health, attack, attack count,
    /// disenchanted, root, active ability and trait flags (condemned included) are reset, status
    /// frames hidden, art alpha restored, numbers refreshed and the ability icon hidden at once.
    /// Other card types only lose their effects.
    /// </summary>
    public void ResetToValuesInHand()
    {
        activeEffects = new List<CardEffect>();
        StopAnimsInPlay();

        if (SupportMethods.IsUnitType(cardType))
        {
            currentMaxHealth = rawCardData.maxHealth;
            currentBaseAttack = rawCardData.attack;
            currentHealth = currentMaxHealth;
            attacksThisTurn = 0;
            disenchanted = false;
            root = false;
            waitToMissRootedTurn = false;
            hasActiveAbility = rawCardData.hasActiveAbility;
            showCustomAbility = rawCardData.showCustomAbilityIcon;
            berserk = rawCardData.berserk;
            bodyguard = rawCardData.bodyguard;
            covert = rawCardData.covert;
            haste = rawCardData.haste;
            ranged = rawCardData.ranged;
            fear = rawCardData.fear;
            coward = rawCardData.coward;
            fearless = rawCardData.fearless;
            stealth = rawCardData.stealth;
            bloodLink = rawCardData.bloodLink;
            cantAttack = rawCardData.cantAttack;
            tainted = rawCardData.tainted;
            block = rawCardData.block;
            flying = rawCardData.flying;
            condemned = rawCardData.condemned;
            magicResistance = rawCardData.magicResistance;
            backlash = rawCardData.actsOnBacklash;

            taintedFrame.gameObject.SetActive(false);
            activeAbilityFrame.gameObject.SetActive(false);
            cantAttackFrame.gameObject.SetActive(false);
            blockIcon.gameObject.SetActive(false);
            flyingFrame.gameObject.SetActive(false);
            covertFrame.gameObject.SetActive(false);
            rootFrame.gameObject.SetActive(false);
            enchantedAura.gameObject.SetActive(false);
            stealthAnim.gameObject.SetActive(false);

            SupportMethods.SetSpriteAlpha(cardImage, 1);
            SupportMethods.SetSpriteAlpha(minionFrame, 1); minionLight.gameObject.SetActive(false);
            activeAbilityAnim.gameObject.SetActive(false);
            UpdateFigures();
            HideAbilityIcon(true);
        }
    }

    /// <summary>
    /// Cancels a play in progress. Minions and buildings fade their face back in, a targeted spell
    /// stops its dissolve, drops its spell effect and fades back to full, and a non-target spell
    /// needs nothing. Every card ends in inHand.
    /// </summary>
    public void MoveBackToHand()
    {
        SetSortingLayer("Hand");
        StopAnimsInPlay();
        if (cardState == CardStateOptions.inHandPlaying || cardState == CardStateOptions.waitingToBePlayed)
        {
            switch (cardType)
            {
                case CardTypeOptions.minion: DissolveMinionCard(0.2f, false); break;
                case CardTypeOptions.building: DissolveMinionCard(0.2f, false); break;
                case CardTypeOptions.nonTargetSpell: break;
                case CardTypeOptions.targetedSpell:
                    // StopCoroutine with a name stops only coroutines that were started by that
                    // name, as MoveIntoFieldFromHand starts this one.
                    StopCoroutine("DissolveWholeCard");
                    if (playCardAnim != null)
                    {
                        Destroy(playCardAnim);
                    }
                    object[] parms1 = new object[] { manager.globalVars.timeToDissolveMinionCard, false };
                    StartCoroutine(DissolveWholeCard(parms1));
                    break;
            }
        }

        cardState = CardStateOptions.inHand;
    }

    /// <summary>
    /// Starts playing a hand card. Minions and buildings fade out the card face over
    /// timeToDissolveMinionCard, leaving the art and unit frame. Non-target spells only drop their
    /// playable light. Targeted spells start the aiming line from the own hero and dissolve by
    /// name, so that the dissolve can be stopped.
    /// </summary>
    public void MoveIntoFieldFromHand()
    {
        cardState = CardStateOptions.inHandPlaying;
        transform.rotation = Quaternion.Euler(Vector3.zero);
        switch (cardType)
        {
            case CardTypeOptions.minion: DissolveMinionCard(manager.globalVars.timeToDissolveMinionCard, true); break;
            case CardTypeOptions.building: DissolveMinionCard(manager.globalVars.timeToDissolveMinionCard, true); break;
            case CardTypeOptions.nonTargetSpell: cardLight.gameObject.SetActive(false); break;
            case CardTypeOptions.targetedSpell:
                manager.StartSpellFrom(this, manager.GetHeroPos(isPlayer));
                manager.StartTargetedSpellAnim();

                StopCoroutine("DissolveWholeCard");
                object[] parms = new object[] { manager.globalVars.timeToDissolveMinionCard, true };
                StartCoroutine("DissolveWholeCard", parms);
                break;
        }
    }

    /// <summary>
    /// Undoes MoveIntoFieldFromHand when the dragged card leaves the play area. Unit faces fade
    /// back in, and a targeted spell is reset to the moving scale, loses its spell effect and fades
    /// back. The state becomes inHandMoving so the drag goes on.
    /// </summary>
    public void OutFromPlayingAreaAnim()
    {
        if (cardType == CardTypeOptions.minion)
        {
            Debug.Log("£££ OutFromPlayingAreaAnim " + cardName);
        }
        switch (cardType)
        {
            case CardTypeOptions.minion: DissolveMinionCard(manager.globalVars.timeToDissolveMinionCard, false); break;
            case CardTypeOptions.building: DissolveMinionCard(manager.globalVars.timeToDissolveMinionCard, false); break;
            case CardTypeOptions.nonTargetSpell:
                break;
            case CardTypeOptions.targetedSpell:
                transform.localScale = Vector3.one * manager.globalVars.cardInHandMovingScale;

                StopCoroutine("DissolveWholeCard");
                if (playCardAnim != null)
                {
                    Destroy(playCardAnim);
                }
                object[] parms = new object[] { manager.globalVars.timeToDissolveMinionCard, false };
                StartCoroutine("DissolveWholeCard", parms);
                break;
        }

        cardState = CardStateOptions.inHandMoving;
    }
    public void CardWaitingToBePlayed()
    {
        cardState = CardStateOptions.waitingToBePlayed;
    }

    /// <summary>
    /// Fades only the card-face parts (frame, mana, texts, icons, and the race parts for
    /// non-Neutral races) to 0 or back to 1, leaving the art and unit frame untouched. The
    /// placeholder label shows over the bare art while dissolved. It ends by setting playability to
    /// the opposite of dissolveY, so fading in re-lights a playable card.
    /// </summary>
    private void DissolveMinionCard(float timeToDissolve, bool dissolveY)
    {
        float newAlpha = dissolveY ? 0 : 1;
        cardFrame.DOFade(newAlpha, timeToDissolve);
        cardFrameOver.DOFade(newAlpha, timeToDissolve);
        manaIcon.DOFade(newAlpha, timeToDissolve);
        costText.DOFade(newAlpha, timeToDissolve);
        nameText.DOFade(newAlpha, timeToDissolve);

        if (!String.IsNullOrEmpty(GetDescText()))
        {
            descText.DOFade(newAlpha, timeToDissolve);
        }

        rarityIcon.DOFade(newAlpha, timeToDissolve);
        eraIcon.DOFade(newAlpha, timeToDissolve);

        if (cardRace != CardRaceOptions.Neutral)
        {
            racePlaque.DOFade(newAlpha, timeToDissolve);
            raceText.DOFade(newAlpha, timeToDissolve);
        }

        placeholderArt.gameObject.SetActive(dissolveY && rawCardData.placeholderArt && GameStaticData.showPlaceholderSign);

        ActivateCard(!dissolveY);
    }

    /// <summary>
    /// Fades every part, art included, to 0 when dissolveY is true or to 1 otherwise. The arguments
    /// come as an object array (time, then flag) because the coroutine is also started by name,
    /// which passes a single argument. Before fading, a spell being played scales up and plays its
    /// effect, then waits a delay that depends on the spell type. Fading a unit back in restores
    /// its in-hand frame. It finishes after twice the fade time.
    /// </summary>
    public IEnumerator DissolveWholeCard(object[] parms)
    {
        float timeToDissolve = (float)parms[0];
        bool dissolveY = (bool)parms[1];

        // Dissolving takes away the collider, except on heroes. Fading back in turns it on again.
        cardCollider.enabled = (!dissolveY) || (cardType == CardTypeOptions.hero);

        if (dissolveY)
        {
            transform.DOScale(Vector3.one * manager.globalVars.spellPlayedScale, timeToDissolve);
            if (cardType == CardTypeOptions.nonTargetSpell || cardType == CardTypeOptions.targetedSpell)
            {
                GameObject targetPrefab = (cardType == CardTypeOptions.nonTargetSpell) ? manager.battleAnims.playSpellNonTargetAnim : manager.battleAnims.playSpellTargetedAnim;
                float timeBeforeDissolving = (cardType == CardTypeOptions.nonTargetSpell) ? manager.globalVars.timeBeforeDissolveNonTargetSpellCard : manager.globalVars.timeBeforeDissolveTargetSpellCard;
                if (targetPrefab != null)
                {
                    playCardAnim = Instantiate(targetPrefab, transform.position, Quaternion.identity) as GameObject;
                    yield return new WaitForSeconds(timeBeforeDissolving);
                }
            }
        }
        if (!dissolveY && SupportMethods.IsUnitType(cardType))
        {
            StartCoroutine(TransformMinionFrame(false, false));
        }

        float newAlpha = dissolveY ? 0 : 1;
        cardFrame.DOFade(newAlpha, timeToDissolve);
        cardFrameOver.DOFade(newAlpha, timeToDissolve);

        cardImage.DOFade(newAlpha, timeToDissolve);
        costText.DOFade(newAlpha, timeToDissolve);
        nameText.DOFade(newAlpha, timeToDissolve);

        if (!String.IsNullOrEmpty(GetDescText()))
        {
            descText.DOFade(newAlpha, timeToDissolve);
        }

        rarityIcon.DOFade(newAlpha, timeToDissolve);
        eraIcon.DOFade(newAlpha, timeToDissolve);
        manaIcon.DOFade(newAlpha, timeToDissolve);
        cardLight.DOFade(newAlpha, timeToDissolve);

        if (SupportMethods.IsUnitType(cardType))
        {
            minionFrame.DOFade(newAlpha, timeToDissolve);
            healthFrame.DOFade(newAlpha, timeToDissolve);
            attackFrame.DOFade(newAlpha, timeToDissolve);
            racePlaque.DOFade(newAlpha, timeToDissolve);
            healthText.DOFade(newAlpha, timeToDissolve);
            attackText.DOFade(newAlpha, timeToDissolve);
            raceText.DOFade(newAlpha, timeToDissolve);
        }

        if ((cardType == CardTypeOptions.targetedSpell || cardType == CardTypeOptions.nonTargetSpell) && spellType != SpellTypeOptions.Spell)
        {
            racePlaque.DOFade(newAlpha, timeToDissolve);
            raceText.DOFade(newAlpha, timeToDissolve);
        }

        yield return new WaitForSeconds(timeToDissolve * 2);
    }

    /// <summary>
    /// Swaps the unit frame to the field version of its rarity (handToBattle) or to the hand
    /// version. The one-frame yield lets callers chain it as a coroutine.
    /// </summary>
    private IEnumerator TransformMinionFrame(bool handToBattle, bool doTransformAnim)
    {
        minionFrame.sprite = handToBattle ? manager.cardSprites.GetMinionInPlayFrameSprite(cardRarity)
            : manager.cardSprites.GetMinionInHandFrameSprite(cardRarity);

        yield return null;
    }

    /// <summary>
    /// Lands a played unit on the field. The inPlay state, summon sickness and the play order are
    /// set at once. After the delay it moves to the Elements layer, records its resting spot, takes
    /// the field frame, bounces to the in-play scale with shake and dust, resizes the collider and
    /// plays any custom summon sound. After the bounce each trait plays its animation in turn; then
    /// the ability frame and icon and, if still summon-sick, the sickness marker appear.
    /// </summary>
    public IEnumerator MinionPlayedIntoField(float delay, int unitInPlayCounter, bool doTransformAnim)
    {
        transform.rotation = Quaternion.Euler(Vector3.zero);
        cardState = CardStateOptions.inPlay;
        summonSickness = true;
        orderInPlay = unitInPlayCounter;

        yield return new WaitForSeconds(delay);

        SetSortingLayer("Elements");
        SetSortingOrder(0);
        originalPosInPlay = transform.position;

        // The object may have been switched off during the wait. Unity cannot run coroutines on an
        // inactive object, so the sequence stops here.
        if (!gameObject.activeSelf)
        {
            yield break;
        }

        yield return StartCoroutine(TransformMinionFrame(true, doTransformAnim));

        animFlag = true;
        transform.DOScale(Vector3.one * manager.globalVars.minionInPlayScale * manager.GetUnitSizeRatio(isPlayer), manager.globalVars.attackStepTime).SetEase(Ease.OutElastic).OnComplete(FinishedAnim);
        LandOnGround(true);
        SetColliderNotInHand();

        SoundAsset customSummonSound = rawCardData.GetSummonSound();
        if (customSummonSound != null && customSummonSound.clip != null)
        {
            manager.PlaySoundAsset(customSummonSound);
        }

        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (!gameObject.activeSelf)
        {
            yield break;
        }

        // Traits animate one after another in this fixed order, each waiting for its own
        // animation, so a unit with many traits takes longer to settle.
        if (backlash)
        {
            yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.backlash));
        }

        if (berserk)
        {
            yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.berserk));
        }


        if (bodyguard)
        {
            yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.bodyguard));
        }

        if (bloodLink)
        {
            yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.bloodLink));
        }

        if (fear)
        {
            yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.fear));
        }

        if (coward)
        {
            yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.coward));
        }

        if (fearless)
        {
            yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.fearless));
        }


        if (magicResistance > 0)
        {
            yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.magicResistance));
        }

        if (covert)
        {
            yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.covert));
        }

        if (ranged)
        {
            yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.ranged));
        }

        if (stealth)
        {
            yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.stealth));
        }

        if (cantAttack)
        {
            yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.cantAttack));
        }

        if (tainted)
        {
            yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.tainted));
        }

        if (block)
        {
            yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.block));
        }

        if (flying)
        {
            yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.flying));
        }

        if (condemned)
        {
            yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.condemned));
        }

        // Haste is the only trait in this sequence that changes a rule: it clears summon sickness
        // before its animation, so the sickness marker below is skipped.
        if (haste)
        {
            summonSickness = false;
            yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.haste));
        }

        if (hasActiveAbility)
        {
            activeAbilityFrame.gameObject.SetActive(true);
        }

        if (showCustomAbility)
        {
            yield return StartCoroutine(DisplayAbilityIcon());
        }


        if (summonSickness)
        {
            summonSicknessAnim.SetActive(true);
        }

    }

    /// <summary>
    /// Swaps the side. The unit becomes summon-sick under its new owner unless it has haste and is
    /// not disenchanted.
    /// </summary>
    public void ChangeOwner()
    {
        isPlayer = !isPlayer;
        summonSickness = true;
        if (haste && !disenchanted)
        {
            summonSickness = false;
        }
    }

    /// <summary>
    /// Starts the hero at 1.5 times its in-play size and fades in the art, the frame and, if
    /// showStats is set, the stats over 0.3 s. It then drops to hero scale with an elastic ease and
    /// lands with a ground crash.
    /// </summary>
    public IEnumerator HeroLandIntoField(bool showStats)
    {
        transform.localScale = (1.5f) * Vector3.one * manager.globalVars.minionInPlayScale * manager.GetUnitSizeRatio(isPlayer);

        animFlag = true;
        float newAlpha = 1;
        float timeToDissolve = 0.3f;

        minionFrame.DOFade(newAlpha, timeToDissolve);
        cardImage.DOFade(newAlpha, timeToDissolve);
        if (showStats)
        {
            healthFrame.DOFade(newAlpha, timeToDissolve);
            attackFrame.DOFade(newAlpha, timeToDissolve);
            healthText.DOFade(newAlpha, timeToDissolve);
            attackText.DOFade(newAlpha, timeToDissolve);
        }

        yield return new WaitForSeconds(timeToDissolve * 1);

        transform.DOScale(Vector3.one * manager.globalVars.heroInPlayScale * manager.GetUnitSizeRatio(isPlayer), manager.globalVars.attackStepTime).SetEase(Ease.OutElastic).OnComplete(FinishedAnim);
        LandOnGround(true);

        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Tutorial reveal of one stat, in steps of 0.25 s. The icon starts at four times its size, 1.5
    /// units right (health) or left (attack), and fades in. After 1.5 steps it shrinks and slides
    /// back. The number fades in after 2 steps, and its completion ends the wait.
    /// </summary>
    public IEnumerator TutorialIconAnim(bool isHealth)
    {
        SpriteRenderer animIcon = isHealth ? healthFrame : attackFrame;
        TextMeshPro animText = isHealth ? healthText : attackText;

        animIcon.transform.localScale = 4 * Vector3.one;
        Vector2 originalIconPos = animIcon.transform.position;
        float xOffset = isHealth ? 1.5f : -1.5f;
        animIcon.transform.position = new Vector2(originalIconPos.x + xOffset, originalIconPos.y);

        yield return new WaitForSeconds(0.1f);

        animFlag = true;

        float stepTime = 0.25f;

        animIcon.DOFade(1, stepTime);
        animIcon.transform.DOScale(Vector3.one, stepTime).SetDelay(1.5f * stepTime).SetEase(Ease.OutCubic);
        animIcon.transform.DOMove(originalIconPos, stepTime).SetDelay(1.5f * stepTime).SetEase(Ease.OutCubic);
        animText.DOFade(1, stepTime).SetDelay(2f * stepTime).OnComplete(FinishedAnim);

        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }


    public void SetAsUnitInPlay()
    {
        cardState = CardStateOptions.inPlay;
        SetObjectVisibility(cardState);
    }

    /// <summary>
    /// The state becomes inCemetery before the dissolve. The spell's effect (OnCardPlayed) resolves
    /// only after the dissolve finishes, and then the card joins the cemetery.
    /// </summary>
    public IEnumerator NonTargetSpellPlayed(float delay)
    {
        cardState = CardStateOptions.inCemetery;

        object[] parms = new object[] { delay, true };
        yield return StartCoroutine(DissolveWholeCard(parms));
        rawCardData.OnCardPlayed(manager, this, this);
        GoToCemetery();
    }

    /// <summary>
    /// Resolves the target effect at once with no animation wait, then sends the card to the
    /// cemetery.
    /// </summary>
    public void TargetedSpellPlayed(CardScript actingCard, CardScript targetCard)
    {
        cardState = CardStateOptions.inCemetery;
        rawCardData.OnCardPlayedWithTarget(manager, this, actingCard, targetCard);
        GoToCemetery();
    }

    public void SetupActiveAbility()
    {
        cardState = CardStateOptions.inPlayAttacking;
    }

    /// <summary>
    /// Returns the unit to inPlay and recomputes canAct and the rings, so a cancelled ability costs
    /// the unit nothing this turn.
    /// </summary>
    public void CancelActiveAbility()
    {
        cardState = CardStateOptions.inPlay;
        ActivateMinion(isPlayer);
    }

    /// <summary>
    /// Using an ability counts as the unit's action for the turn: attacksThisTurn rises, so canAct
    /// stays false until the count is reset.
    /// </summary>
    public void UsedActiveAbility()
    {
        attacksThisTurn++;
        if (cardState == CardStateOptions.inPlayAttacking)
        {
            cardState = CardStateOptions.inPlay;
        }
    }

    /// <summary>
    /// Lights the unit in the playable color. displayingAbilityFlag stops Update from recoloring or
    /// hiding that light.
    /// </summary>
    public void DisplayingActiveAbility()
    {
        minionLight.color = manager.cardSprites.cardPlayableColor;
        minionLight.gameObject.SetActive(true);

        displayingAbilityFlag = true;
    }

    public void StopDisplayingActiveAbility()
    {
        minionLight.gameObject.SetActive(false);
        displayingAbilityFlag = false;
    }

    /// <summary>
    /// Starts an attack driven by the player. The unit enters the attacking state, the manager
    /// starts aiming from this unit's position, and PrepareAttack grows the unit on the GameFX
    /// layer.
    /// </summary>
    public void SetupAttack()
    {
        cardState = CardStateOptions.inPlayAttacking;

        manager.StartAttackFrom(this, transform.position);

        StartCoroutine(PrepareAttack(true));
    }

    /// <summary>
    /// Returns a new DamageInfo with the same acting card, value and type; the damage is not
    /// reduced here.
    /// </summary>
    public DamageInfo GetAdjustedDamage(DamageInfo grossDamage)
    {
        return new DamageInfo(grossDamage.actingCard, grossDamage.damageValue, grossDamage.damageType);
    }

    /// <summary>
    /// Lets callers that cannot yield start CancelAttack.
    /// </summary>
    public void CancelAttackNonRoutine()
    {
        StartCoroutine(CancelAttack());
    }

    /// <summary>
    /// Undoes a started attack only while the unit is in inPlayAttacking; in any other state it
    /// only logs a warning.
    /// </summary>
    public IEnumerator CancelAttack()
    {
        Debug.Log("Cancelling attack from " + cardName);
        if (cardState != CardStateOptions.inPlayAttacking)
        {
            Debug.LogWarning("CancelAttack from card no longer inPlayAttacking " + cardName);
            yield break;
        }

        yield return StartCoroutine(PrepareAttack(false));
    }

    /// <summary>
    /// Grows the unit when an attack starts, or shrinks it back with a landing when the attack is
    /// cancelled. Its scale is the in-play scale times the side's unit size ratio, times
    /// attackingMinionSizeIncrease while attacking. ActivateMinion runs with the new state: while
    /// attacking, canAct is false and the rings hide; on cancel, the state is inPlay, so they come
    /// back if the unit has not acted yet. A custom attack sound plays 0.1 s after the start.
    /// </summary>
    private IEnumerator PrepareAttack(bool attackingY)
    {
        cardState = attackingY ? CardStateOptions.inPlayAttackingIntermediate : CardStateOptions.inPlay;
        animFlag = true;
        string newLayer = attackingY ? "GameFX" : "Elements";
        SetSortingLayer(newLayer);

        ActivateMinion(isPlayer);

        float originalScale = (cardType == CardTypeOptions.hero) ? manager.globalVars.heroInPlayScale * manager.GetUnitSizeRatio(isPlayer)
            : manager.globalVars.minionInPlayScale * manager.GetUnitSizeRatio(isPlayer);
        if (attackingY)
        {

            transform.DOScale(Vector3.one * originalScale * manager.globalVars.attackingMinionSizeIncrease, manager.globalVars.attackStepTime).SetEase(Ease.OutCubic).OnComplete(FinishedAnim);
            manager.PlaySound(BattleSounds.MinionInitiatingAttack);
            SoundAsset customAttackSound = rawCardData.GetAttackSound();
            if (customAttackSound != null && customAttackSound.clip != null)
            {
                yield return new WaitForSeconds(0.1f);
                manager.PlaySoundAsset(customAttackSound);
            }
        }
        else
        {
            Debug.Log("Returning unit to original inPlay scale");
            transform.DOScale(Vector3.one * originalScale, manager.globalVars.attackStepTime).SetEase(Ease.OutElastic).OnComplete(FinishedAnim);
            LandOnGround(false);
        }

        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Shakes the camera by the unit's shake size. Huge units and heroes get either the ground
    /// crash sprite (when addGroundCrash is set) or a big dust blast, plus the heavy stomp sound.
    /// Other units get a small dust blast. The dust appears 0.42 units below the art.
    /// </summary>
    private void LandOnGround(bool addGroundCrash)
    {
        ShakeOptions shakeSize = SupportMethods.GetShakeSize(this);
        manager.camShake.DoCameraShake(shakeSize);
        Vector2 dustPos = new Vector2(cardImage.transform.position.x, cardImage.transform.position.y - 0.42f);

        if (shakeSize == ShakeOptions.huge || cardType == CardTypeOptions.hero)
        {
            if (addGroundCrash)
            {
                // The crash grows from zero to 1.2 over 0.25 s, then fades out over 1 s after a 1
                // s delay.
                groundCrash.transform.localScale = Vector2.zero;
                SupportMethods.SetSpriteAlpha(groundCrash, 1);
                groundCrash.gameObject.SetActive(true);
                groundCrash.transform.DOScale(1.2f, 0.25f).SetEase(Ease.OutCubic);
                groundCrash.DOFade(0, 1).SetEase(Ease.InCubic).SetDelay(1);
            }
            else
            {
                Instantiate(manager.cardSprites.dustBlastBig.gameObject, dustPos, Quaternion.identity);
            }
            manager.PlaySound(BattleSounds.MinionStompGroundHuge);
        }
        else
        {
            Instantiate(manager.cardSprites.dustBlastSmall.gameObject, dustPos, Quaternion.identity);
            manager.PlaySound(BattleSounds.MinionStompGround);
        }
    }

    /// <summary>
    /// Melee attack. It counts the attack and lunges to a point attackMargin short of the target,
    /// along the line between them. After a tenth of a step it shakes the camera and plays the
    /// impact sound and effect for its shake size, then waits and returns through AfterAttack.
    /// Example: attacker at (0,0), target at (0,5), margin 1 gives a lunge to (0,4).
    /// </summary>
    public IEnumerator AttackAnim(Vector2 pos)
    {
        animFlag = true;
        attacksThisTurn++;
        Vector2 attPos = pos - (pos - (Vector2)transform.position).normalized * manager.globalVars.attackMargin;
        float originalScale = cardType == CardTypeOptions.hero ? manager.globalVars.heroInPlayScale : manager.globalVars.minionInPlayScale;
        transform.DOMove(attPos, manager.globalVars.attackStepTime).SetEase(Ease.OutElastic);
        transform.DOScale(Vector3.one * originalScale * manager.GetUnitSizeRatio(!isPlayer), manager.globalVars.attackStepTime).SetEase(Ease.OutElastic);
        transform.DOScale(Vector3.one * originalScale * manager.globalVars.attackingMinionSizeIncrease * manager.GetUnitSizeRatio(isPlayer), manager.globalVars.attackStepTime).SetDelay(1.5f * manager.globalVars.attackStepTime).OnComplete(FinishedAnim);

        yield return new WaitForSeconds(manager.globalVars.attackStepTime / 10);
        ShakeCam();
        switch (SupportMethods.GetShakeSize(this))
        {
            case ShakeOptions.big:
                manager.PlaySound(BattleSounds.MinionImpactFromAttackMedium);
                Instantiate(manager.battleAnims.attackBigAnim, pos, Quaternion.identity);
                break;
            case ShakeOptions.huge:
                manager.PlaySound(BattleSounds.MinionImpactFromAttackLarge);
                Instantiate(manager.battleAnims.attackBigAnim, pos, Quaternion.identity);
                break;
            default: manager.PlaySound(BattleSounds.MinionImpactFromAttackSmall);
                Instantiate(manager.battleAnims.attackSmallAnim, pos, Quaternion.identity);
                break;
        }
        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return StartCoroutine(AfterAttack());
    }

    private void ShakeCam()
    {
        ShakeOptions shakeSize = SupportMethods.GetShakeSize(this);
        manager.camShake.DoCameraShake(shakeSize);
    }

    /// <summary>
    /// Moves halfway-time to the berserk pause point, then plays the berserk trait animation before
    /// the real attack.
    /// </summary>
    public IEnumerator BerserkAttackAnim(Vector2 intermediateTargetPos)
    {
        animFlag = true;

        transform.DOMove(intermediateTargetPos, manager.globalVars.attackStepTime / 2).SetEase(Ease.InOutCubic).OnComplete(FinishedAnim);

        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return StartCoroutine(ActivateTraitAnim(DefinedTrait.berserk));
    }

    /// <summary>
    /// Returns the point 10% of the way from this unit to the first target; finalTargetPos appears
    /// only in the log. Example: from (0,0) toward (10,0) it returns (1,0).
    /// </summary>
    public Vector2 GetIntermediateBerserkAttackPos(Vector2 initalTargetPos, Vector2 finalTargetPos)
    {
        Vector2 result = (Vector2)transform.position + (initalTargetPos - (Vector2)transform.position) * 0.1f;
        Debug.Log("GetIntermediateBerserkAttackPos from " + (Vector2)transform.position + " to " + initalTargetPos + " then " + finalTargetPos + " returns " + result);
        return result;
    }

    /// <summary>
    /// Pulls the target point back toward this unit by the horizontal and vertical margins, on each
    /// axis where the two points differ. For ranged shots the pullback is 0.5 smaller horizontally
    /// and 0.8 smaller vertically. An axis with equal coordinates is left alone. Example: from
    /// (0,0) to (3,4) with both margins 1, ranged, the result is (2.5, 3.8).
    /// </summary>
    private Vector2 GetEnemyCornerPos(Vector2 pos, bool isRanged)
    {
        Debug.Log("******** Calculating target pos, for attacker at " + cardImage.transform.position.ToString() + " to pos " + pos.ToString());
        float newX = pos.x;
        float newY = pos.y;

        if (pos.x > transform.position.x)
        {
            newX -= manager.globalVars.horizontalMinionMargin;
            if (isRanged)
            {
                newX += 0.5f;
            }
        }

        if (pos.x < transform.position.x)
        {
            newX += manager.globalVars.horizontalMinionMargin;
            if (isRanged)
            {
                newX -= 0.5f;
            }
        }

        if (pos.y > transform.position.y)
        {
            newY -= manager.globalVars.verticalMinionMargin;
            if (isRanged)
            {
                newY += 0.8f;
            }
        }

        if (pos.y < transform.position.y)
        {
            newY += manager.globalVars.verticalMinionMargin;
            if (isRanged)
            {
                newY -= 0.8f;
            }
        }

        Vector2 result = new Vector2(newX, newY);

        Debug.Log("******** Result " + result.ToString());
        return result;
    }

    /// <summary>
    /// Goes back to the resting spot over one step, and back to the in-play scale over the next
    /// step. It then snaps exactly to the spot on the Elements layer and sets inPlay, which ends
    /// the attacking state.
    /// </summary>
    private IEnumerator AfterAttack()
    {
        animFlag = true;
        float originalScale = cardType == CardTypeOptions.hero ? manager.globalVars.heroInPlayScale * manager.GetUnitSizeRatio(isPlayer)
            : manager.globalVars.minionInPlayScale * manager.GetUnitSizeRatio(isPlayer);
        transform.DOMove(originalPosInPlay, manager.globalVars.attackStepTime);
        transform.DOScale(Vector3.one * originalScale, manager.globalVars.attackStepTime).SetDelay(manager.globalVars.attackStepTime).OnComplete(FinishedAnim);
        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }

        SetSortingLayer("Elements");
        transform.position = originalPosInPlay;
        transform.rotation = Quaternion.identity;
        cardState = CardStateOptions.inPlay;
    }

    /// <summary>
    /// Ranged attack. It counts the attack and fires a projectile from the art, turned by the
    /// target direction's angle minus 90°: a target straight to the right gives 0° and a rotation
    /// of -90°. The projectile flies to the GetEnemyCornerPos point over rangedAttackTime and fades
    /// after twice that delay. When the fade completes the projectile is destroyed and the unit
    /// returns.
    /// </summary>
    public IEnumerator RangedAttackAnim(Vector2 pos)
    {
        attacksThisTurn++;
        GameObject rangedAttackParticle = Instantiate(manager.cardSprites.rangedAttackParticle.gameObject, cardImage.transform.position, Quaternion.identity) as GameObject;
        Vector3 diff = new Vector3(pos.x, pos.y, 0) - cardImage.transform.position;
        diff.Normalize();
        float rot_z = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        rangedAttackParticle.transform.rotation = Quaternion.Euler(0f, 0f, rot_z - 90);

        Vector2 attPos = GetEnemyCornerPos(pos, true);
        animFlag = true;
        rangedAttackParticle.transform.DOMove(attPos, manager.globalVars.rangedAttackTime);
        manager.PlaySound(BattleSounds.RangedAttack);
        rangedAttackParticle.GetComponent<SpriteRenderer>().DOFade(0, manager.globalVars.rangedAttackTime).SetEase(Ease.Linear).SetDelay(manager.globalVars.rangedAttackTime * 2).OnComplete(FinishedAnim);
        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }
        DestroyImmediate(rangedAttackParticle);
        yield return StartCoroutine(AfterAttack());
    }

    /// <summary>
    /// Knocks the target away from the attacker's position by 0.1, 0.2 or 0.4, depending on the
    /// attacker's shake size, starting at 0.3 steps. It returns to rest starting at 1.3 steps.
    /// </summary>
    public void ReceiveAttackAnim(Vector2 pos, CardScript attacker)
    {
        float pushBack = 0;
        ShakeOptions shakeSize = SupportMethods.GetShakeSize(attacker);
        switch (shakeSize)
        {
            case ShakeOptions.big: pushBack = 0.2f; break;
            case ShakeOptions.huge: pushBack = 0.4f; break;
            default: pushBack = 0.1f; break;
        }
        Vector2 intermediatePos = (Vector2)transform.position + (((Vector2)transform.position - pos).normalized * pushBack);
        transform.rotation = Quaternion.identity;
        transform.DOMove(intermediatePos, manager.globalVars.attackStepTime).SetEase(Ease.OutElastic).SetDelay(manager.globalVars.attackStepTime * .3f);
        transform.DOMove(originalPosInPlay, manager.globalVars.attackStepTime).SetDelay(manager.globalVars.attackStepTime * 1.3f);
    }

    /// <summary>
    /// Takes off the damage at once (health may go below zero) and updates the health text. It then
    /// plays the popup: the icon fades to 0.8 and grows from tiny while the text grows. Tutorial
    /// matches stretch both phases by 1.15. Death is checked only after the popup, so the unit
    /// stays on the field until then, and CheckIfDead queues the backlash and death actions.
    /// </summary>
    public IEnumerator ReceiveDamage(DamageInfo damageInfo)
    {
        currentHealth -= damageInfo.damageValue;
        UpdateHealthText();
        damageText.transform.localScale = Vector3.one * 0.001f;
        damageText.gameObject.SetActive(true);
        damageIcon.gameObject.SetActive(true);

        Color damageIconColor = damageIcon.color;
        damageIconColor.a = 0;
        damageIcon.color = damageIconColor;

        damageAnimFlag = true;

        damageIcon.transform.localScale = Vector3.one * 0.01f;
        damageText.text = "-" + damageInfo.damageValue;
        damageIcon.DOFade(0.8f, manager.globalVars.damageTextBumpTime).SetEase(Ease.OutCubic);
        float damageAnimDuration = (manager.matchType != MatchType.Tutorial) ? manager.globalVars.damageTextBumpTime : manager.globalVars.damageTextBumpTime * 1.15f;
        damageIcon.transform.DOScale(manager.globalVars.damageIconOriginalScale * Vector3.one, damageAnimDuration).SetEase(Ease.InCubic);
        damageText.transform.DOScale(manager.globalVars.damageTextOriginalScale * Vector3.one, damageAnimDuration).SetEase(Ease.InCubic).OnComplete(AfterDamageAnim);

        while (damageAnimFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }
        float afterDamageAnimDuration = (manager.matchType != MatchType.Tutorial) ? manager.globalVars.damageAfterBumpTime : manager.globalVars.damageAfterBumpTime * 1.15f;

        yield return new WaitForSeconds(afterDamageAnimDuration);
        damageIcon.DOFade(0, damageAnimDuration).SetEase(Ease.OutQuart);
        damageText.gameObject.SetActive(false);

        CheckIfDead();
        yield return new WaitForSeconds(damageAnimDuration + 0.2f);
        damageIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// Passes an attack event to this card's logic unless it is disenchanted or dying. A hero
    /// passes it to its hero trait instead.
    /// </summary>
    public void ResolveUnitAttacked(CardScript actingCard, CardScript targetCard)
    {
        if (!disenchanted && cardState != CardStateOptions.waitingToDie && cardType != CardTypeOptions.hero)
        {
            rawCardData.OnUnitAttacking(manager, this, actingCard, targetCard);
        }
        if (cardType == CardTypeOptions.hero)
        {
            manager.GetHeroTrait(isPlayer).OnUnitAttacking(manager, this, actingCard, targetCard);
        }

    }

    /// <summary>
    /// Blood link: when this card dealt attack damage itself, its own hero heals 1 through the
    /// manager. The damage event is then passed to the card logic and, for heroes, the hero trait,
    /// unless the card is disenchanted or dying.
    /// </summary>
    public void ResolveDamageDealt(CardScript damagedCard, DamageInfo damageInfo)
    {
        if (damageInfo.actingCard != null && damageInfo.actingCard == this && currentBloodLink && damageInfo.damageType == DamageType.Attack)
        {
            manager.HealOneCharacter(this, manager.GetHero(isPlayer), 1, 1, HealType.BloodLink);
            GameObject newAnim = Instantiate(manager.battleAnims.bloodLinkAnim, abilityIcon.transform.position, Quaternion.identity) as GameObject;
            newAnim.transform.SetParent(abilityIcon.transform);
        }

        if (!disenchanted && cardState != CardStateOptions.waitingToDie)
        {
            rawCardData.OnDamageDealt(manager, this, damageInfo.actingCard, damagedCard, damageInfo);
            if (cardType == CardTypeOptions.hero)
            {
                manager.GetHeroTrait(isPlayer).OnDamageDealt(manager, this, damageInfo.actingCard, damagedCard, damageInfo);
            }
        }
    }

    /// <summary>
    /// Every card hears about each card played. Disenchanted or dying cards skip their own logic,
    /// but a hero always runs its trait.
    /// </summary>
    public void ResolveCardPlayed(CardScript cardPlayed, CardScript targetCard)
    {
        if (!disenchanted && cardState != CardStateOptions.waitingToDie)
        {
            rawCardData.OnCardPlayedWithTarget(manager, this, cardPlayed, targetCard);
        }
        if (cardType == CardTypeOptions.hero)
        {
            manager.GetHeroTrait(isPlayer).OnCardPlayedWithTarget(manager, this, cardPlayed, targetCard);
        }
    }

    /// <summary>
    /// Resolves the ability with the currently chosen index; cards without an active ability ignore
    /// the call.
    /// </summary>
    public void ResolveActiveAbilityPlayed(CardScript actingCard, CardScript targetCard)
    {
        if (hasActiveAbility)
        {
            rawCardData.OnActiveAbilityPlayed(manager, this, actingCard, targetCard, activeAbilityChosen);
        }
    }

    /// <summary>
    /// Does nothing while health is above 0 or the card is not in play. Otherwise it marks the card
    /// waitingToDie, which also makes the Resolve methods skip its logic, hides the rings, and
    /// queues backlash and death at their priorities. A second call returns early because
    /// waitingToDie does not count as in play, so both actions are queued once.
    /// </summary>
    private void CheckIfDead()
    {
        if (currentHealth > 0)
        {
            return;
        }

        if (!IsInPlay())
        {
            Debug.LogWarning("Trying to CheckIfDead while not in play for " + cardName);
            return;
        }

        cardState = CardStateOptions.waitingToDie;

        canAttackAnim.gameObject.SetActive(false);
        canAbilityAnim.gameObject.SetActive(false);

        BattleAction actionBacklash = new BattleAction()
        {
            actionType = BattleActionType.backLash,
            actingCard = this
        };

        manager.AddAutoActionToQueue(actionBacklash, manager.globalVars.backLashPriority);

        BattleAction actionDeath = new BattleAction()
        {
            actionType = BattleActionType.minionDeath,
            actingCard = this
        };

        manager.AddAutoActionToQueue(actionDeath, manager.globalVars.deathPriority);
    }

    public void SetAsUnitDestroyed()
    {
        if (!IsInPlay())
        {
            Debug.LogWarning("Can't SetAsUnitDestroyed " + cardName + " because state is " + cardState);
            return;
        }

        cardState = CardStateOptions.waitingToDie;
    }

    /// <summary>
    /// Called on a card when some card dies. If the dead card is this hero, the manager is told
    /// that a hero died. For a non-hero death the card logic runs unless this card is disenchanted;
    /// if the dead unit is this one with backlash, the effect plays and true is returned. Heroes
    /// also run their trait. A surviving card loses the extrinsic effects that the dead card
    /// granted.
    /// </summary>
    public bool ResolveDeadCard(CardScript deadCard)
    {
        bool backlashY = false;
        if (deadCard == this && cardType == CardTypeOptions.hero)
        {
            manager.DeadHero(isPlayer, BattleResult.BattleVictory);
        }

        if (deadCard.cardType != CardTypeOptions.hero && !disenchanted)
        {
            rawCardData.OnMinionDeath(manager, this, deadCard);
            if (deadCard == this && backlash)
            {
                if (manager.battleAnims.backlashAnim != null)
                {
                    Instantiate(manager.battleAnims.backlashAnim, abilityIcon.transform.position, Quaternion.identity);
                }
                manager.PlaySound(BattleSounds.ActivateBacklash);
                backlashY = true;
            }
        }

        if (cardType == CardTypeOptions.hero && deadCard.cardType != CardTypeOptions.hero)
        {
            manager.GetHeroTrait(isPlayer).OnMinionDeath(manager, this, deadCard);
        }

        if (deadCard != this && cardState != CardStateOptions.waitingToDie)
        { // starting from end of list due to the nature of removeoperation
            // RemoveEffect drops the entry before its first yield, so the list shrinks while this
            // loop runs.
            for (int c = activeEffects.Count - 1; c >= 0; c--)
            {
                if (activeEffects[c].extrinsic && activeEffects[c].enchantingCard != null && activeEffects[c].enchantingCard == deadCard)
                {
                    StartCoroutine(RemoveEffect(activeEffects[c]));
                }
            }
        }

        return backlashY;
    }

    /// <summary>
    /// The removed card itself loses its collider, its in-play effects and all its visuals. Every
    /// other card treats the removal like a disenchant of that card, dropping the buffs it granted.
    /// </summary>
    public void RemoveFromGameCard(CardScript removedCard)
    {
        if (removedCard == this)
        {
            cardState = CardStateOptions.removedFromGame;
            SetColliderNotInHand();
            StopAnimsInPlay();
            SetObjectVisibility(CardStateOptions.removedFromGame);
        }
        else
        {
            ReactToUnitDisenchanted(removedCard);
        }
    }

    /// <summary>
    /// Passes this card as the source only right after summoning, and null afterwards. Heroes
    /// always run their hero trait as well.
    /// </summary>
    public void UpdateWhileInPlay(bool unitJustSummoned)
    {
        if (!disenchanted)
        {
            if (unitJustSummoned)
            {
                rawCardData.UpdateWhileInPlay(manager, this, this);
            }
            else
            {
                rawCardData.UpdateWhileInPlay(manager, this, null);
            }
        }
        if (cardType == CardTypeOptions.hero)
        {
            manager.GetHeroTrait(isPlayer).UpdateWhileInPlay(manager, this, null);
        }
    }


    private void AfterDamageAnim()
    {
        damageAnimFlag = false;
    }

    /// <summary>
    /// Requires waitingToDie and moves the card to inCemetery. A custom death sound, if there is
    /// one and it is not skipped, plays with a shake and a pause. Then the death effect and sound
    /// for a hero or a minion play, the card shrinks to 0.01 of its size, and it joins the
    /// cemetery.
    /// </summary>
    public IEnumerator MinionDeath(bool skipDeathSound = false)
    {
        Debug.Log(cardName + " dying...");
        if (cardState != CardStateOptions.waitingToDie)
        {
            Debug.LogWarning("Trying to MinionDeath " + cardName + " but state = " + cardState);
            yield break;
        }
        cardState = CardStateOptions.inCemetery;
        animFlag = true;

        GameObject deathAnim = (cardType == CardTypeOptions.hero) ? manager.battleAnims.warlordDeathAnim : manager.battleAnims.minionDeathAnim;

        SoundAsset customDeathSound = rawCardData.GetDeathSound();
        if (!skipDeathSound && customDeathSound != null && customDeathSound.clip != null)
        {
            manager.PlaySoundAsset(customDeathSound);

            float shakeDuration = (cardType == CardTypeOptions.hero) ? manager.globalVars.deathTimeWarlordDuration : manager.globalVars.deathTimeMinionDuration;
            transform.DOShakePosition(shakeDuration, new Vector3(0.3f, 0.05f, 0), 10, 90);

            yield return new WaitForSeconds(manager.globalVars.deathTimeWarlordDuration);
        }


        if (deathAnim != null)
        {
            Instantiate(deathAnim, cardImage.transform.position, Quaternion.identity);
            manager.PlaySound((cardType == CardTypeOptions.hero) ? BattleSounds.DeathWarlord : BattleSounds.DeathMinion);
        }

        transform.DOScale(Vector3.one * 0.01f, manager.globalVars.minionDeathTime).SetEase(Ease.InOutBack).OnComplete(FinishedAnim);
        StopAnimsInPlay();

        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }

        GoToCemetery();
    }

    /// <summary>
    /// Destroys the tracked effect objects at once, working backwards, then clears the list. The
    /// summon sickness marker is hidden even when the list is null.
    /// </summary>
    private void StopAnimsInPlay()
    {
        summonSicknessAnim.SetActive(false);
        if (activeAnimsInPlay == null)
        {
            return;
        }
        for (int c = activeAnimsInPlay.Count - 1; c >= 0; c--)
        {
            DestroyImmediate(activeAnimsInPlay[c]);
        }
        activeAnimsInPlay.Clear();
    }

    /// <summary>
    /// The manager takes over from here and places the card through SetAsCemetery.
    /// </summary>
    private void GoToCemetery()
    {
        cardState = CardStateOptions.inCemetery;
        manager.AddToCemetery(this);
    }

    /// <summary>
    /// Puts the card at the fixed cemetery spot, with its sorting order from its index in the
    /// cemetery. For a card already in inCemetery, SetObjectVisibility hides both front and back.
    /// The collider is zeroed, and the card grows to the cemetery scale.
    /// </summary>
    public void SetAsCemetery(int indexInCemetery)
    {
        transform.position = manager.globalVars.cardInCemeteryPos;
        SetSortingLayer("Elements");
        SetSortingOrder(indexInCemetery);
        SetObjectVisibility(cardState);
        SetColliderNotInHand();
        transform.DOScale(Vector3.one * manager.globalVars.cardInCemeteryScale, manager.globalVars.growInCemeteryTime).SetEase(Ease.OutCubic);
    }

    /// <summary>
    /// Runs at every turn end. It cancels a pending attack and hides the lights and rings. It
    /// queues removal of end-of-turn effects, including those converted at turn start. It runs the
    /// card logic unless the card is disenchanted, destroys a condemned unit at the end of its
    /// owner's turn, and runs the hero trait. attacksThisTurn is reset last.
    /// </summary>
    public void OnTurnEnd(bool playerTurn)
    {
        if (cardState == CardStateOptions.inPlayAttacking)
        {
            StartCoroutine(CancelAttack());
        }
        minionLight.gameObject.SetActive(false);
        canAttackAnim.gameObject.SetActive(false);
        canAbilityAnim.gameObject.SetActive(false);

        for (int c = 0; c < activeEffects.Count; c++)
        {
            if (activeEffects[c].untilEndOfTurn)
            {
                BattleAction action = new BattleAction()
                {
                    actionType = BattleActionType.removeEffect,
                    targetCard = this,
                    cardEffect = activeEffects[c]
                };

                manager.AddAutoActionToQueue(action, manager.globalVars.instantPriority);
            }
        }

        if (!disenchanted)
        {
            rawCardData.OnTurnEnd(manager, this, playerTurn);
        }

        if (currentCondemned && playerTurn == isPlayer)
        {
            manager.DestroyUnit(this, manager.globalVars.instantPriority);
        }

        if (cardType == CardTypeOptions.hero)
        {
            manager.GetHeroTrait(isPlayer).OnTurnEnd(manager, this, playerTurn);
        }

        attacksThisTurn = 0;
    }

    /// <summary>
    /// Shows the visual for one trait. Icon traits share DisplayAbilityIcon. Block, cant-attack,
    /// flying and tainted only switch on their frame or icon. Haste also sets canAct and re-checks
    /// the rings. Magic resistance and covert both fade in covertFrame. Traits without a case clear
    /// animFlag, so their wait ends at once.
    /// </summary>
    public IEnumerator ActivateTraitAnim(DefinedTrait trait)
    {
        switch (trait)
        {
            case DefinedTrait.ranged:
            case DefinedTrait.bodyguard:
            case DefinedTrait.bloodLink:
            case DefinedTrait.backlash:
            case DefinedTrait.coward:
                yield return StartCoroutine(DisplayAbilityIcon());
                break;
            case DefinedTrait.block:
                blockIcon.gameObject.SetActive(true);
                UpdateTraitIcons();
                break;
            case DefinedTrait.cantAttack:
                cantAttackFrame.gameObject.SetActive(true);
                break;
            case DefinedTrait.flying:
                flyingFrame.gameObject.SetActive(true);
                break;
            case DefinedTrait.haste:
                Instantiate(manager.battleAnims.hasteAnim, cardImage.transform.position, Quaternion.identity);
                manager.PlaySound(BattleSounds.ActivateHaste);
                SupportMethods.SetSpriteAlpha(minionLight, 0);
                canAct = true;
                canAttackAnim.gameObject.SetActive(CanAttackNow());
                canAbilityAnim.gameObject.SetActive(CanUseAbilityNow());

                animFlag = true;
                minionLight.DOFade(1, manager.globalVars.timeDisplayAbility).SetEase(Ease.OutElastic).OnComplete(FinishedAnim);
                break;
            case DefinedTrait.magicResistance:
                SupportMethods.SetSpriteAlpha(covertFrame, 0);
                covertFrame.gameObject.SetActive(true);
                animFlag = true;
                covertFrame.DOFade(1, manager.globalVars.timeDisplayAbility).SetEase(Ease.OutElastic).OnComplete(FinishedAnim);
                break;
            case DefinedTrait.covert:
                SupportMethods.SetSpriteAlpha(covertFrame, 0);
                covertFrame.gameObject.SetActive(true);

                animFlag = true;
                covertFrame.DOFade(1, manager.globalVars.timeDisplayAbility).SetEase(Ease.OutElastic).OnComplete(FinishedAnim);
                break;
            case DefinedTrait.stealth:
                manager.PlaySound(BattleSounds.ActviateStealth);

                Instantiate(manager.cardSprites.stealthParticle.gameObject, cardImage.transform.position, Quaternion.identity);
                stealthAnim.gameObject.SetActive(true);
                break;
            case DefinedTrait.tainted:
                taintedFrame.gameObject.SetActive(true);
                break;
            // Plays a one-off condemn effect plus a looping one. The loop is tracked in
            // activeAnimsInPlay so that StopAnimsInPlay removes it when the unit leaves play.
            case DefinedTrait.condemned:
                if (manager.battleAnims.condemnAnim != null)
                {
                    GameObject condemnAnim = Instantiate(manager.battleAnims.condemnAnim, cardImage.transform.position, Quaternion.identity) as GameObject;
                    if (condemnAnim != null)
                    {
                        condemnAnim.transform.SetParent(transform);
                    }
                    else
                    {
                        Debug.LogWarning("condemnAnim not created correctly");
                    }
                }
                if (manager.battleAnims.condemnActiveAnim != null)
                {
                    GameObject condemnActiveAnim = Instantiate(manager.battleAnims.condemnActiveAnim, cardImage.transform.position, Quaternion.identity) as GameObject;
                    if (condemnActiveAnim != null)
                    {
                        condemnActiveAnim.transform.SetParent(transform);
                        activeAnimsInPlay.Add(condemnActiveAnim);
                    }
                    else
                    {
                        Debug.LogWarning("condemnAnim not created correctly");
                    }
                }

                break;
            default: animFlag = false; break;
        }

        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Pulses the ability icon to 1.25 times its size and back, and spawns an aura under it. If the
    /// card became disenchanted during the pulse, the icon is hidden afterwards.
    /// </summary>
    public IEnumerator ActivateIconAnim(float animTime)
    {
        Debug.Log(cardName + " called ActivateAbilityIconAnim, cardState" + cardState);
        float sizeIncrease = 1.25f;
        if (abilityIcon.gameObject.activeSelf)
        {
            abilityIcon.transform.DOScale(Vector3.one * sizeIncrease, animTime / 2).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCubic);
        }

        GameObject iconAnim = Instantiate(manager.battleAnims.abilityIconAura, abilityIcon.transform.position, Quaternion.identity) as GameObject;
        iconAnim.transform.SetParent(abilityIcon.transform);

        yield return new WaitForSeconds(animTime);

        if (disenchanted)
        {
            HideAbilityIcon();
        }
    }

    /// <summary>
    /// Fades the ability overlay in and out once over twice animTime, then forces it transparent
    /// after animTime + 0.1 s.
    /// </summary>
    public IEnumerator PlayActiveAbilityAnim(float animTime)
    {
        Debug.Log(cardName + " called PlayActiveAbilityAnim");
        SupportMethods.SetSpriteAlpha(activeAbilityAnim, 0);
        activeAbilityAnim.gameObject.SetActive(true);
        activeAbilityAnim.DOFade(1, animTime).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCubic);
        yield return new WaitForSeconds(animTime + 0.1f);
        SupportMethods.SetSpriteAlpha(activeAbilityAnim, 0);
    }

    /// <summary>
    /// When the chosen index is past the end, it logs an error and falls back to ability 0, or
    /// returns null if the list is null or empty.
    /// </summary>
    public ActiveAbility GetActiveAbility()
    {
        if (activeAbilityChosen >= rawCardData.activeAbilities.Count)
        {
            Debug.LogError("Trying to GetActiveAbility " + activeAbilityChosen + " for " + cardName + " but it doesn't exist");
            if (rawCardData.activeAbilities != null && rawCardData.activeAbilities.Count > 0)
            {
                return rawCardData.activeAbilities[0];
            }
            return null;
        }

        return rawCardData.activeAbilities[activeAbilityChosen];
    }

    /// <summary>
    /// Sets the icon sprite from cardSprites and returns at once if the icon is already fully
    /// visible. Otherwise it fades the icon in from transparent when the unit has an icon trait, or
    /// builds the warlord icon for a hero, and waits for the fade.
    /// </summary>
    private IEnumerator DisplayAbilityIcon()
    {
        abilityIcon.sprite = manager.cardSprites.GetAbilityIconSprite(this);
        abilityIcon.transform.localScale = Vector3.one;
        if (abilityIcon.gameObject.activeSelf)
        {
            if (abilityIcon.color.a == 1)
            {
                yield break;
            }
        }
        SupportMethods.SetSpriteAlpha(abilityIcon, 0);

        abilityIcon.gameObject.SetActive(true);
        animFlag = true;

        if (currentBodyguard || currentRanged || showCustomAbility || currentBloodLink || backlash || currentCoward)
        {
            abilityIcon.DOFade(1, manager.globalVars.timeDisplayAbility).OnComplete(FinishedAnim);
        }
        else if (cardType == CardTypeOptions.hero)
        {
            DisplayWarlordAbilityIcon();
            abilityIcon.DOFade(1, manager.globalVars.timeDisplayAbility).OnComplete(FinishedAnim);
        }

        while (animFlag)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Hides the icon by scaling it to zero, at once or over timeDisplayAbility. Heroes always keep
    /// their icon.
    /// </summary>
    private void HideAbilityIcon(bool skipAnim = false)
    {
        if (cardType == CardTypeOptions.hero)
        {
            return;
        }
        Debug.Log("HideAbilityIcon for " + cardName);
        if (skipAnim)
        {
            abilityIcon.transform.localScale = Vector3.zero;
        }
        else
        {
            abilityIcon.transform.DOScale(Vector3.zero, manager.globalVars.timeDisplayAbility);
        }
    }

    /// <summary>
    /// The warlord icon prefers the chosen active ability, using its own sprite at 0.35 scale or
    /// the generic icon at full scale. Failing that, it uses the chosen passive trait if that trait
    /// has description text. Otherwise the icon is hidden. Indices come from the manager, and an
    /// index out of range counts as none.
    /// </summary>
    public void DisplayWarlordAbilityIcon()
    {

        int warlordActiveAbility = manager.GetWarlordActiveAbility(isPlayer);
        int warlordPassiveAbility = manager.GetWarlordPassiveAbility(isPlayer);
        if (warlordActiveAbility >= 0 && rawCardData.activeAbilities != null && warlordActiveAbility < rawCardData.activeAbilities.Count)
        {
            if (rawCardData.activeAbilities[warlordActiveAbility].abilitySprite != null)
            {
                abilityIcon.sprite = rawCardData.activeAbilities[warlordActiveAbility].abilitySprite;
                abilityIcon.transform.localScale = 0.35f * Vector3.one;
            }
            else
            {
                abilityIcon.sprite = manager.cardSprites.activeAbilityIcon;
                abilityIcon.transform.localScale = Vector3.one;
            }
            abilityIcon.gameObject.SetActive(true);

        }
        else if (warlordPassiveAbility >= 0 && warlordPassiveAbility < rawCardData.heroTrait.Length && !string.IsNullOrEmpty(rawCardData.heroTrait[warlordPassiveAbility].GetLocalizedCardDesc()))
        {
            if (rawCardData.heroTrait[warlordPassiveAbility].cardSprite != null)
            {
                abilityIcon.sprite = rawCardData.heroTrait[warlordPassiveAbility].cardSprite;
                abilityIcon.transform.localScale = 0.35f * Vector3.one;
            }
            else
            {
                abilityIcon.sprite = manager.cardSprites.activeAbilityIcon;
                abilityIcon.transform.localScale = Vector3.one;
            }
        }
        else
        {
            abilityIcon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Refreshes all three numbers. For unit types it also checks for death, since a stat change
    /// can leave health at 0 or below.
    /// </summary>
    private void UpdateFigures()
    {
        UpdateHealthText();
        UpdateAttackText();
        UpdateCostText();

        if (SupportMethods.IsUnitType(cardType))
        {
            CheckIfDead();
        }
    }

    /// <summary>
    /// Highlights the unit in the valid-target color and, if changeSize is set, grows it by the
    /// potential-target factor. The flag keeps repeated show calls from re-running. Any hide call
    /// clears the light and, with changeSize, restores the in-play scale.
    /// </summary>
    public IEnumerator ShowAsPotentialTarget(bool showY, bool changeSize)
    {
        float originalScale = cardType == CardTypeOptions.hero ? manager.globalVars.heroInPlayScale * manager.GetUnitSizeRatio(isPlayer)
            : manager.globalVars.minionInPlayScale * manager.GetUnitSizeRatio(isPlayer);

        if (showY && !showingAsPotentialTargetFlag)
        {
            showingAsPotentialTargetFlag = true;
            minionLight.color = manager.cardSprites.validTargetColor;
            minionLight.gameObject.SetActive(true);
            if (changeSize)
            {
                transform.DOScale(Vector3.one * originalScale * manager.globalVars.portentialTargetMinionSizeIncrease, manager.globalVars.attackStepTime);
            }
        }
        else
        {
            showingAsPotentialTargetFlag = false;
            minionLight.gameObject.SetActive(false);
            if (changeSize)
            {
                transform.DOScale(Vector3.one * originalScale, manager.globalVars.attackStepTime);
            }
        }

        yield return null;
    }

    /// <summary>
    /// Heals at most the health lost: the amount is min(max − current, value). Example: a unit at 5
    /// of 8 healed for 5 gains 3. Values of 0 or less are ignored. A unit at full health gets no
    /// popup, but its text is still refreshed. Blood link heals use their own icon sprite and
    /// sound, and only Normal heals spawn the heal effect.
    /// </summary>
    public IEnumerator Heal(CardScript actingCard, HealInfo healInfo)
    {
        if (healInfo.healValue <= 0)
        {
            Debug.Log("Tried to heal with negative value " + healInfo.healValue);
            yield break;
        }

        int actuallyHealedAmount = Mathf.Min(currentMaxHealth - currentHealth, healInfo.healValue);

        currentHealth += actuallyHealedAmount;
        if (actuallyHealedAmount > 0)
        {
            Debug.Log("Starting heal anim; healed amount = " + actuallyHealedAmount);
            animFlag = true;

            switch (healInfo.healType)
            {
                case HealType.BloodLink: healIcon.sprite = manager.cardSprites.bloodLinkHealSprite; break;
                default: healIcon.sprite = manager.cardSprites.normalHealSprite; break;
            }

            manager.PlaySound(healInfo.healType == HealType.BloodLink ? BattleSounds.HealOneBloodLink : BattleSounds.HealOneNormal);
            healText.gameObject.SetActive(true);
            healText.text = "+" + actuallyHealedAmount;
            healText.transform.localScale = Vector3.one * 0.05f;
            healText.transform.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo).OnComplete(FinishedAnim);
            if (healInfo.healType == HealType.Normal)
            {
                Instantiate(manager.battleAnims.healAnim, cardImage.transform.position, Quaternion.identity);
            }

            while (animFlag)
            {
                yield return new WaitForSeconds(0.1f);
            }

            healText.gameObject.SetActive(false);
        }

        UpdateHealthText();

        yield return null;
    }

    /// <summary>
    /// Drops this card's own attack-changing effects before setting the new base, so that earlier
    /// self-buffs do not stack on it. Effects from other cards stay.
    /// </summary>
    public IEnumerator ChangeBaseAttack(int newAttack)
    {
        for (int c = activeEffects.Count - 1; c >= 0; c--)
        {
            if (!activeEffects[c].extrinsic && activeEffects[c].attackChange != 0)
            { // it could be a swapStat effect
                activeEffects.RemoveAt(c);
            }
        }
        currentBaseAttack = newAttack;
        UpdateAttackText();

        yield return null;
    }

    /// <summary>
    /// Drops this card's own health-changing effects, sets the new maximum and caps current health
    /// to it. Example: at 6 of 6, a new maximum of 4 gives 4 of 4.
    /// </summary>
    public IEnumerator ChangeMaxHealth(int newHealth)
    {
        for (int c = activeEffects.Count - 1; c >= 0; c--)
        {
            if (!activeEffects[c].extrinsic && activeEffects[c].healthChange != 0)
            { // it could be a swapStat effect
                activeEffects.RemoveAt(c);
            }
        }
        currentMaxHealth = newHealth;
        currentHealth = Mathf.Min(currentHealth, currentMaxHealth);
        Debug.Log("maxHealth for " + cardName + " changed to " + currentMaxHealth + " and currentHealth to " + currentHealth);

        UpdateHealthText();

        yield return null;
    }

    /// <summary>
    /// Applies an effect unless this card is dying, in the cemetery or removed, or the source card
    /// is disenchanted. The health rule for stat buffs: raising maximum health raises current
    /// health by the same amount, while lowering it only caps current health. Example: a unit at 4
    /// of 5 given +2 health becomes 6 of 7; a later −3 makes it 4 of 4. The enchanted aura follows
    /// any effect that has triggerEnchantAnim.
    /// </summary>
    public IEnumerator AddEffect(CardEffect newEffect)
    {
        Debug.Log("Adding effect to " + cardName + "; type: " + newEffect.buffType + ", from " + newEffect.enchantingCard.cardName + ", attackChange " + newEffect.attackChange + ", with cardState " + cardState + ", until end of turn " + newEffect.untilEndOfTurn);

        if (cardState == CardStateOptions.inCemetery || cardState == CardStateOptions.waitingToDie || cardState == CardStateOptions.removedFromGame)
        {
            Debug.LogWarning("Trying to AddEffect to " + cardName + " which is in state " + cardState);
            yield break;
        }


        // enchantingCard must be set. Both the log above and this check read it.
        if (newEffect.enchantingCard.disenchanted)
        {
            Debug.LogWarning("Trying to AddEffect to " + cardName + " but enchanting card has been disenchanted " + newEffect.enchantingCard.cardName);
            yield break;
        }

        switch (newEffect.buffType)
        {
            // A stat buff merges into an existing stat buff from the same source with the same
            // timing, unless doNotStack is set. In that case no new entry is added, but the health
            // change below still applies.
            case BuffType.addStats:
                bool addToExistingEffect = false;
                for (int c = 0; c < activeEffects.Count; c++)
                {
                    if (activeEffects[c].enchantingCard != null && activeEffects[c].enchantingCard == newEffect.enchantingCard
                        && activeEffects[c].buffType == BuffType.addStats && !newEffect.doNotStack && newEffect.SameTimingAsEffect(activeEffects[c]))
                    {
                        Debug.Log("&&&& buff addToExistingEffect");
                        addToExistingEffect = true;
                        activeEffects[c].attackChange += newEffect.attackChange;
                        activeEffects[c].healthChange += newEffect.healthChange;
                    }
                }
                if (!addToExistingEffect)
                {
                    activeEffects.Add(newEffect);
                }
                if (newEffect.healthChange != 0)
                {
                    currentMaxHealth += newEffect.healthChange;
                    if (newEffect.healthChange > 0)
                    {
                        currentHealth += newEffect.healthChange;
                    }
                    else
                    {
                        currentHealth = Mathf.Min(currentHealth, currentMaxHealth);
                    }
                }
                UpdateFigures();
                break;
            // A granted trait cancels removeTrait effects for the same trait. Stealth sets its
            // flag, and haste clears summon sickness. The trait animation plays only for a card in
            // play.
            case BuffType.addTrait:
                activeEffects.Add(newEffect);
                for (int c = 0; c < activeEffects.Count; c++)
                {
                    if (activeEffects[c].buffType == BuffType.removeTrait && activeEffects[c].trait == newEffect.trait)
                    {
                        StartCoroutine(RemoveEffect(activeEffects[c]));
                    }
                }
                if (newEffect.trait == DefinedTrait.stealth)
                {
                    stealth = true;
                }
                if (newEffect.trait == DefinedTrait.haste)
                {
                    summonSickness = false;
                    summonSicknessAnim.SetActive(false);
                }
                if (IsInPlay())
                {
                    StartCoroutine(ActivateTraitAnim(newEffect.trait));
                }
                break;
            // A trait removal cancels addTrait effects for the same trait, clears the trait flag
            // and hides icons that no longer apply.
            case BuffType.removeTrait:
                activeEffects.Add(newEffect);
                for (int c = 0; c < activeEffects.Count; c++)
                {
                    if (activeEffects[c].buffType == BuffType.addTrait && activeEffects[c].trait == newEffect.trait)
                    {
                        StartCoroutine(RemoveEffect(activeEffects[c]));
                    }
                }
                RemoveTrait(newEffect.trait);
                UpdateTraitIcons();
                break;
            case BuffType.changeCost:
                activeEffects.Add(newEffect);
                UpdateFigures();
                break;
            // Swaps stats: attack becomes currentIntrinsicHealth, and maximum health becomes
            // currentIntrinsicAttack plus the health from other cards' stat buffs. The unit is
            // then set to full health. Example: intrinsic 2/5 with +1 health from another card
            // gives attack 5 and health 3 of 3. Heroes only log an error.
            case BuffType.swapStats:
                if (cardType == CardTypeOptions.hero)
                {
                    Debug.LogError("Trying to swapStats of warlord. Player " + GameStaticData.playerNameOnline + ", enemy " + manager.opponentPlayfabID);
                }
                else
                {
                    Debug.Log("Appliying effect swapStats; currentAttack = " + currentAttack + ", currentHealth = " + currentHealth);
                    int newAttack = currentIntrinsicHealth;
                    int newMaxHealth = currentIntrinsicAttack;

                    for (int c = 0; c < activeEffects.Count; c++)
                    {
                        if (activeEffects[c].buffType == BuffType.addStats && activeEffects[c].extrinsic)
                        {
                            newMaxHealth += activeEffects[c].healthChange;
                        }
                    }
                    StartCoroutine(ChangeBaseAttack(newAttack));
                    StartCoroutine(ChangeMaxHealth(newMaxHealth));
                    currentHealth = newMaxHealth;
                    activeEffects.Add(newEffect);
                    UpdateFigures();
                }
                break;
            // A race change first removes every extrinsic effect and every earlier race change,
            // waiting for each, then records the new race effect.
            case BuffType.changeRace:
                Debug.Log("Appliying effect changeRace; new race = " + newEffect.newRace);
                for (int c = activeEffects.Count - 1; c >= 0; c--)
                {
                    if (activeEffects[c].extrinsic || activeEffects[c].buffType == BuffType.changeRace)
                    {
                        Debug.Log("Removing one previous active extrinsic or changeRace effect " + activeEffects[c].newRace);
                        yield return StartCoroutine(RemoveEffect(activeEffects[c]));
                    }
                }

                activeEffects.Add(newEffect);
                break;
        }

        enchantedAura.gameObject.SetActive(ActivateEnchantAnim());

        yield return null;
    }

    /// <summary>
    /// Permanent buffs are never removed. Otherwise the entry leaves the list before the first
    /// yield. Removing a stat buff takes its health change back and caps current health: a unit at
    /// 6 of 7 losing a +2 health buff ends at 5 of 5. Removing an added trait clears only the
    /// stealth flag and refreshes icons. Removing a swap restores printed attack and health.
    /// </summary>
    public IEnumerator RemoveEffect(CardEffect removedEffect)
    {
        Debug.Log("Removing effect from " + removedEffect.enchantingCard.cardName + " for " + cardName + ", status " + cardState + ", permanentBuff " + removedEffect.permanentBuff);

        if (removedEffect.permanentBuff)
        {
            Debug.Log("Cancel emoving effect because it's permanentBuff " + removedEffect.permanentBuff);
            yield break;
        }
        activeEffects.Remove(removedEffect);

        switch (removedEffect.buffType)
        {
            case BuffType.addStats:
                if (removedEffect.buffType == BuffType.addStats && removedEffect.healthChange != 0)
                {
                    currentMaxHealth -= removedEffect.healthChange;
                    currentHealth = Mathf.Min(currentHealth, currentMaxHealth);
                }
                UpdateFigures();
                break;
            case BuffType.addTrait:
                if (removedEffect.buffType == BuffType.addTrait && removedEffect.trait == DefinedTrait.stealth)
                {
                    manager.PlaySound(BattleSounds.BreakStealth);
                    stealth = false;
                }
                UpdateTraitIcons();
                break;
            case BuffType.changeCost:
                UpdateFigures();
                break;
            case BuffType.swapStats:
                StartCoroutine(ChangeBaseAttack(rawCardData.attack));
                StartCoroutine(ChangeMaxHealth(rawCardData.maxHealth));
                currentHealth = Mathf.Min(currentHealth, currentMaxHealth);
                UpdateFigures();
                break;
            case BuffType.changeRace:
                break;
        }

        enchantedAura.gameObject.SetActive(ActivateEnchantAnim());

        yield return null;
    }

    /// <summary>
    /// Clears the flag for one trait. Stealth plays the break sound only if it was on, and root
    /// also clears its miss-a-turn flag. Traits not listed are ignored.
    /// </summary>
    public void RemoveTrait(DefinedTrait newTrait)
    {
        switch (newTrait)
        {
            case DefinedTrait.berserk: berserk = false; break;
            case DefinedTrait.bloodLink: bloodLink = false; break;
            case DefinedTrait.bodyguard: bodyguard = false; break;
            case DefinedTrait.covert: covert = false; break;
            case DefinedTrait.fear: fear = false; break;
            case DefinedTrait.coward: coward = false; break;
            case DefinedTrait.fearless: fearless = false; break;
            case DefinedTrait.ranged: ranged = false; break;
            case DefinedTrait.stealth:
                if (stealth)
                {
                    manager.PlaySound(BattleSounds.BreakStealth);
                }
                stealth = false;
                break;
            case DefinedTrait.cantAttack: cantAttack = false; break;
            case DefinedTrait.tainted: tainted = false; break;
            case DefinedTrait.block: block = false; break;
            case DefinedTrait.flying: flying = false; break;
            case DefinedTrait.condemned: condemned = false; break;
            case DefinedTrait.magicResistance: magicResistance = 0; break;
            case DefinedTrait.root: root = false; waitToMissRootedTurn = false; break;
            default: break;
        }
    }

    /// <summary>
    /// True when any extrinsic effect on this card came from the given card. A null card returns
    /// false.
    /// </summary>
    public bool ContainsExtrinsicEffectFrom(CardScript enchantingCard)
    {
        if (enchantingCard == null)
        {
            return false;
        }
        for (int c = 0; c < activeEffects.Count; c++)
        {
            if (activeEffects[c].extrinsic && activeEffects[c].enchantingCard != null && activeEffects[c].enchantingCard == enchantingCard)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when at least one active effect has triggerEnchantAnim set, which turns on the
    /// enchanted aura.
    /// </summary>
    private bool ActivateEnchantAnim()
    {
        if (activeEffects.Count > 0)
        {
            for (int c = 0; c < activeEffects.Count; c++)
            {
                if (activeEffects[c].triggerEnchantAnim)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Only hides frames whose trait is gone; it never turns one on, which is ActivateTraitAnim's
    /// job. The ability icon shows for icon traits, the warlord icon for heroes, and is hidden
    /// otherwise. The root frame mirrors root.
    /// </summary>
    private void UpdateTraitIcons()
    {
        Debug.Log("UpdateTraitIcons " + cardName + ", currentFlying " + currentFlying + ", currentBloodLink " + currentBloodLink + ", currentRanged " + currentRanged + ", currentBlock " + currentBlock);
        if (!hasActiveAbility)
        {
            activeAbilityFrame.gameObject.SetActive(false);
        }
        if (currentMagicResistance <= 0 && !currentCovert)
        {
            covertFrame.gameObject.SetActive(false);
        }
        if (!currentBlock)
        {
            blockIcon.gameObject.SetActive(false);
        }
        if (!currentCantAttack)
        {
            cantAttackFrame.gameObject.SetActive(false);
        }
        if (!currentFlying)
        {
            flyingFrame.gameObject.SetActive(false);
        }
        if (!currentTainted)
        {
            taintedFrame.gameObject.SetActive(false);
        }
        if (!stealth)
        {
            stealthAnim.gameObject.SetActive(false);
        }

        if (currentBodyguard || currentRanged || showCustomAbility || currentBloodLink || backlash || currentCoward)
        {
            StartCoroutine(DisplayAbilityIcon());
        }
        else if (cardType == CardTypeOptions.hero)
        {
            DisplayWarlordAbilityIcon();
        }
        else
        {
            HideAbilityIcon();
        }

        rootFrame.gameObject.SetActive(root);
    }

    /// <summary>
    /// When another card is disenchanted, this card drops the extrinsic effects it granted. When
    /// this card is, it plays the effect and sound, removes its own intrinsic effects, clears every
    /// trait, custom icon, backlash and root, and marks itself disenchanted so its card logic stops
    /// firing. Non-heroes also lose their active ability. Extrinsic buffs from other cards survive.
    /// </summary>
    public void ReactToUnitDisenchanted(CardScript disenchantedCard)
    {
        if (disenchantedCard != this)
        { // starting from end of list due to the nature of remove
            for (int c = activeEffects.Count - 1; c >= 0; c--)
            {
                if (activeEffects[c].extrinsic && activeEffects[c].enchantingCard == disenchantedCard)
                {
                    StartCoroutine(RemoveEffect(activeEffects[c]));
                }
            }
        }
        else
        {
            Instantiate(manager.cardSprites.disenchantAnim.gameObject, cardImage.transform.position, Quaternion.identity);
            manager.PlaySound(BattleSounds.EnchantDisenchant);
            for (int c = activeEffects.Count - 1; c >= 0; c--)
            {
                if (!activeEffects[c].extrinsic)
                {
                    StartCoroutine(RemoveEffect(activeEffects[c]));
                }
            }
            // Every DefinedTrait value is passed to RemoveTrait, so traits added later are cleared
            // too as long as RemoveTrait handles them.
            foreach (DefinedTrait eTrait in System.Enum.GetValues(typeof(DefinedTrait)))
            {
                RemoveTrait(eTrait);
            }
            showCustomAbility = false;
            backlash = false;
            root = false;
            waitToMissRootedTurn = false;
            disenchanted = true;
            if (cardType != CardTypeOptions.hero)
            {
                hasActiveAbility = false;
            }
            StopAnimsInPlay();
            UpdateTraitIcons();
        }
    }

    public void HideWarlordActiveAbilityForTutorial()
    {
        hasActiveAbility = false;
    }

    /// <summary>
    /// Only minions and heroes in play can be rooted. It sets root together with the miss-a-turn
    /// flag (see OnTurnStart), removes canAct at once and cancels a pending attack. The root frame
    /// appears after the effect's duration, and only if the unit is still in play.
    /// </summary>
    public IEnumerator Ensnare(bool isPlayerTurn)
    {
        Debug.Log("$$$$$ " + cardName + " received Ensnare call");
        if (!(cardType == CardTypeOptions.minion || cardType == CardTypeOptions.hero))
        {
            yield break;
        }
        if (!IsInPlay())
        {
            Debug.Log(cardName + " can't get ensnared because it's no longer in play");
            yield break;
        }
        root = true;
        waitToMissRootedTurn = true;
        canAct = false;

        if (cardState == CardStateOptions.inPlayAttacking)
        {
            StartCoroutine(CancelAttack());
        }

        Debug.Log(cardName + " ensnared in player turn " + isPlayerTurn);

        if (manager.battleAnims.ensnareAnim != null)
        {
            Instantiate(manager.battleAnims.ensnareAnim, cardImage.transform.position, Quaternion.Euler(0, 0, 0));

            yield return new WaitForSeconds(manager.battleAnims.ensnareAnim.duration);
        }
        if (IsInPlay())
        {
            manager.PlaySound(BattleSounds.EnchantRoot);
            rootFrame.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Clears the stealth flag and any effects that grant stealth. The icons are refreshed only
    /// after the exit particle's duration, so the stealth visual lingers until then.
    /// </summary>
    public IEnumerator RemoveStealth()
    {
        RemoveTrait(DefinedTrait.stealth);
        for (int c = 0; c < activeEffects.Count; c++)
        {
            if (activeEffects[c].buffType == BuffType.addTrait && activeEffects[c].trait == DefinedTrait.stealth)
            {
                StartCoroutine(RemoveEffect(activeEffects[c]));
            }
        }

        Instantiate(manager.cardSprites.exitStealthParticle.gameObject, cardImage.transform.position, Quaternion.Euler(0, 0, 0));
        yield return new WaitForSeconds(manager.cardSprites.exitStealthParticle.duration);
        UpdateTraitIcons();
    }

    /// <summary>
    /// Removes every cost-changing effect and returns them, newest first as the loop runs
    /// backwards, so the caller can reapply them elsewhere. The cost is refreshed only if something
    /// was removed.
    /// </summary>
    public List<CardEffect> GetAndRemoveCostEffects()
    {
        List<CardEffect> costEffects = new List<CardEffect>();
        bool updateCostY = false;
        for (int c = activeEffects.Count - 1; c >= 0; c--)
        {
            if (activeEffects[c].buffType == BuffType.changeCost)
            {
                costEffects.Add(activeEffects[c]);
                StartCoroutine(RemoveEffect(activeEffects[c]));
                updateCostY = true;
            }
        }
        if (updateCostY)
        {
            UpdateFigures();
        }
        return costEffects;
    }

    /// <summary>
    /// The health number is red when damaged and normal otherwise. It is green when at full health
    /// above the printed maximum. Example: printed 4 with a maximum of 6 shows green at 6 and red
    /// at 5.
    /// </summary>
    private void UpdateHealthText()
    {
        healthText.fontMaterial = (currentHealth < currentMaxHealth) ? manager.cardSprites.redFontMaterial
          : manager.cardSprites.attackHealthFontMaterial;

        if (currentHealth == currentMaxHealth && currentMaxHealth > rawCardData.maxHealth)
        {
            healthText.fontMaterial = manager.cardSprites.greenFontMaterial;
        }

        SetHealthText(currentHealth);
    }

    /// <summary>
    /// The attack number is green above currentBaseAttack, normal when equal and red below.
    /// </summary>
    private void UpdateAttackText()
    {
        if (currentAttack > currentBaseAttack)
        {
            attackText.fontMaterial = manager.cardSprites.greenFontMaterial;
        }

        if (currentAttack == currentBaseAttack)
        {
            attackText.fontMaterial = manager.cardSprites.attackHealthFontMaterial;
        }

        if (currentAttack < currentBaseAttack)
        {
            attackText.fontMaterial = manager.cardSprites.redFontMaterial;
        }

        SetAttackText(currentAttack);
    }

    /// <summary>
    /// The cost number is red above the printed mana cost, normal when equal and green below.
    /// </summary>
    private void UpdateCostText()
    {
        if (currentCost > rawCardData.manaCost)
        {
            costText.fontMaterial = manager.cardSprites.redFontMaterial;
        }

        if (currentCost == rawCardData.manaCost)
        {
            costText.fontMaterial = manager.cardSprites.manaFontMaterial;
        }

        if (currentCost < rawCardData.manaCost)
        {
            costText.fontMaterial = manager.cardSprites.greenFontMaterial;
        }

        SetCostText(currentCost);
    }

    /// <summary>
    /// Per-frame input and highlight work. It shows the selection light while a unit is pressed and
    /// hides it when nothing needs it. A press on a unit held over 0.3 s opens the large display,
    /// which is closed when the press ends. An enlarged hand card starts moving while the left
    /// button is held; on mobile the pointer must be at or above minYtoMove first.
    /// </summary>
    private void Update()
    {
        if ((selectedFlag && !displayingAbilityFlag) && (!minionLight.gameObject.activeSelf) && manager.IsDuringBattle(false))
        {
            minionLight.color = manager.cardSprites.cardSelectedColor;
            minionLight.gameObject.SetActive(true);
        }
        if (!selectedFlag && !displayingAbilityFlag && !showingAsPotentialTargetFlag && minionLight.gameObject.activeSelf)
        {
            minionLight.gameObject.SetActive(false);
        }
        // Runs on every frame of a long press, so DisplayCard(true) is called each frame until
        // release.
        if (inPlayClickFlag &&(Time.time - inPlayClickTime > 0.3f))
        {
            displayingCardFlag = true;
            manager.DisplayCard(this, true);
        }
        if (displayingCardFlag && !inPlayClickFlag)
        {
            displayingCardFlag = false;
            manager.DisplayCard(this, false);
        }

        if (cardState == CardStateOptions.inHandShowing)
        {
            Vector2 mousePos = manager.GetMousePos();
            if ((manager.IsMobilePlatform() && (mousePos.y < manager.DeviceVariables().minYtoMove))) { return; }

            if (Input.GetMouseButton(0))
            {
                if (manager.CanMoveHandCard(this))
                {
                    StartMovingFromHand(mousePos);
                }
            }
        }
    }

    /// <summary>
    /// These read the printed definition, not current traits. Berserk and bodyguard count only for
    /// minions; blood link counts for minions and buildings.
    /// </summary>
    private bool IsOriginallyBerserk()
    {
        if (cardType == CardTypeOptions.minion)
        {
            if (rawCardData.berserk)
            {
                return true;
            }
        }
        return false;
    }

    private bool IsOriginallyBodyguard()
    {
        if (cardType == CardTypeOptions.minion)
        {
            if (rawCardData.bodyguard)
            {
                return true;
            }
        }
        return false;
    }

    private bool IsOriginallyBloodLink()
    {
        if (cardType == CardTypeOptions.minion)
        {
            if (rawCardData.bloodLink)
            {
                return true;
            }
        }
        if (cardType == CardTypeOptions.building)
        {
            if (rawCardData.bloodLink)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Skips the update when the text already shows the value. It parses the current text, so the
    /// text must hold an integer, as SetRawCardData ensures. A running bump is killed and its scale
    /// reset before the new value bumps once out and back.
    /// </summary>
    private void SetHealthText(int newHealth)
    {
        if (newHealth == Int32.Parse(healthText.text)) { return; }

        if (healthTween != null)
        {
            healthTween.Kill(false);
            healthText.transform.localScale = Vector3.one;
        }
        healthText.text = newHealth.ToString();
        healthTween = healthText.transform.DOScale(manager.globalVars.cardTextBumpSize * Vector3.one, manager.globalVars.cardTextBumpTime).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo);
    }

    private void SetAttackText(int newAttack)
    {
        if (newAttack == int.Parse(attackText.text)) { return; }

        if (attackTween != null)
        {
            attackTween.Kill(false);
            attackText.transform.localScale = Vector3.one;
        }

        attackText.text = newAttack.ToString();
        attackTween = attackText.transform.DOScale(manager.globalVars.cardTextBumpSize * Vector3.one, manager.globalVars.cardTextBumpTime).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo);
    }

    private void SetCostText(int newCost)
    {
        if (newCost == int.Parse(costText.text)) { return; }

        if (costTween != null)
        {
            costTween.Kill(false);
            costText.transform.localScale = Vector3.one;
        }
        costText.text = newCost.ToString();
        costTween = costText.transform.DOScale(manager.globalVars.cardTextBumpSize * Vector3.one, manager.globalVars.cardTextBumpTime).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo);
    }

    /// <summary>
    /// Only inPlay and inPlayAttacking count. waitingToDie and inPlayAttackingIntermediate do not,
    /// so dying or mid-attack units fail these checks.
    /// </summary>
    public bool IsInPlay()
    {
        return cardState == CardStateOptions.inPlay || cardState == CardStateOptions.inPlayAttacking;
    }

    public bool IsInHand()
    {
        return IsInHandState(cardState);
    }

    /// <summary>
    /// Every hand sub-state counts, from just created through waiting to be played.
    /// </summary>
    private bool IsInHandState(CardStateOptions chosenState)
    {
        return chosenState == CardStateOptions.inHand ||
            chosenState == CardStateOptions.inHandMoving ||
            chosenState == CardStateOptions.inHandPlaying ||
            chosenState == CardStateOptions.inHandShowing ||
            chosenState == CardStateOptions.inHandJustCreated ||
            chosenState == CardStateOptions.waitingToBePlayed;
    }

    /// <summary>
    /// Minions and heroes only; buildings and spells are excluded.
    /// </summary>
    public bool IsCharacter()
    {
        return cardType == CardTypeOptions.hero || cardType == CardTypeOptions.minion;
    }

    public CardScript GetOwnHero()
    {
        return manager.GetHero(isPlayer);
    }
    /// <summary>
    /// Health lost against the current maximum. Example: 3 of 7 gives 4.
    /// </summary>
    public int GetCurrentDamage()
    {
        return currentMaxHealth - currentHealth;
    }

    /// <summary>
    /// A building in play always blocks. Other units block only with the block trait and no
    /// stealth. Nothing out of play blocks.
    /// </summary>
    public bool IsBlocker()
    {
        if (!IsInPlay())
        {
            return false;
        }

        if (cardType == CardTypeOptions.building)
        {
            return true;
        }

        if (currentBlock && !stealth)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns 3, with an error log, when there is no AI manager; otherwise the AI manager scores
    /// the card.
    /// </summary>
    public float GetValueInPlay()
    {
        if (manager.aiManager == null)
        {
            Debug.LogError("Failed GetValueInPlay because aiManager is null");
            return 3;
        }
        return manager.aiManager.GetCardValueInPlay(manager, this);
    }

    /// <summary>
    /// Disenchanted cards lose their special attack scoring.
    /// </summary>
    public bool HasSpecialAttackScoring()
    {
        return rawCardData.specialAttackScoringCriteria && !disenchanted;
    }
}
