/*
 * A ScriptableObject asset holding card art, faction colours, font materials, particle references
 * and layout offsets, plus lookup methods that pick one of those fields from a card's type,
 * rarity, army, expansion, ability flags or a booster count. No method writes to the fields, so
 * each result depends only on what the asset was filled with in the editor. The rarity-based
 * lookups share one cutoff: rarity below 4 picks the normal art, and 4 or above picks the legend
 * art. Unknown card types log an error in some lookups and fall back quietly in others.
 */
using UnityEngine;

public class CardSprites : ScriptableObject
{
    public Sprite dummyMinionSprite;
    public Sprite dummySpellSprite;

    public Sprite minionCardSprite;
    public Sprite minionCardOverSprite;

    public Sprite legendCardSprite;
    public Sprite legendCardOverSprite;

    public Sprite normalFrameSprite;
    public Sprite legendFrameSprite;

    public Sprite normalLightSprite;
    public Sprite legendLightSprite;

    /// <summary>
    /// Read by GetMinionInHandFrameSprite, which needs at least two entries because any rarity of 4
    /// or more reads index 1.
    /// </summary>
    public Sprite[] minionInHandFrameSprite; // normal = 0, legend = 1

    /// <summary>
    /// Read by GetMinionInPlayFrameSprite with the same two-entry requirement and rarity cutoff of
    /// 4.
    /// </summary>
    public Sprite[] minionInPlayFrameSprite; // normal = 0, legend = 1

    public Sprite spellCardSprite;
    public Sprite spellCardOverSprite;

    public Sprite heroCardSprite;
    public Sprite heroCardOverSprite;
    public Sprite heroFrameSprite;

    public Sprite minionCardLight;

    public Sprite spellCardLight;

    public Sprite warlordCardLight;

    public Sprite DarkElfIconSprite;
    public Sprite OrcIconSprite;
    public Sprite VampireIconSprite;
    public Sprite UndeadIconSprite;
    public Sprite KnightIconSprite;
    public Sprite WatcherIconSprite;
    public Sprite NeutralIconSprite; // used for Neutral and for all of the "other" factions

    public Color neutralCardColor;
    public Color elfCardColor;
    public Color orcCardColor;
    public Color vampireCardColor;
    public Color undeadCardColor;
    public Color knightCardColor;
    public Color watcherCardColor;

    public float alphaNotOwned;

    public GameObject rangedAttackParticle;
    public ParticleSystemRenderer hasteParticle;
    public ParticleSystemRenderer stealthParticle;
    public ParticleSystem exitStealthParticle;
    public ParticleSystemRenderer disenchantAnim;
    public ParticleSystemRenderer dustBlastSmall;
    public ParticleSystemRenderer dustBlastBig;

    /// <summary>
    /// These initializers only apply until the asset is saved; after that, the values serialized in
    /// the inspector are used. Building and non-building pairs give separate Y offsets for the
    /// health element and its text.
    /// </summary>
    public float buildingHealthYPos = -0.38f;
    public float buildingHealthTextYPos = -0.66f;

    public float nonBuildingHealthYPos = -0.29f;
    public float nonBuildingHealthTextYPos = -0.57f;

    public Sprite normalHealSprite;
    public Sprite bloodLinkHealSprite;

    /**********************  CARD ABILITY SPRITES **********************/

    public Sprite activeAbilityIcon;

    public Sprite backlashIcon;
    public Sprite blockIcon;
    public Sprite bloodLinkIcon;
    public Sprite cantAttackIcon;
    public Sprite covertIcon;
    public Sprite rangedIcon;
    public Sprite taintedIcon;
    public Sprite cowardIcon;

    public Sprite genericAbilityIcon;
    public Sprite genericAbilityIconBg;

    public Sprite genericAbilityIconNoFrame;
    public Sprite backlashIconNoFrame;
    public Sprite bloodLinkIconNoFrame;
    public Sprite rangedIconNoFrame;
    public Sprite cowardIconNoFrame;

    /**********************  CEMETERY SPRITES **********************/

    public Sprite cemeteryAttackSprite;
    public Sprite cemeteryEffectSprite;

    public Sprite cemeteryActionSliderFrame;
    public Sprite cemeteryNewCardSliderFrame;

    public Sprite nonAvailableCemeteryCard;

    public Color cemeteryFriendlyColor;
    public Color cemeteryEnemyColor;

    /**********************  PRIZE SPRITES **********************/

    public Sprite HiddenPrizeSprite;

    /**********************  FONTS **********************/

    public Material attackHealthFontMaterial;

    public Material redFontMaterial;
    public Material greenFontMaterial;
    public Material manaFontMaterial;
    public Material manaAltFontMaterial;

    /**********************  CARD HIGHLIGHTS **********************/

    public Color cardPlayableColor;
    public Color cardSelectedColor;
    public Color validTargetColor;

    /**********************  RARITY COLORS **********************/

    public Color rarity0Color;
    public Color rarity1Color;
    public Color rarity2Color;
    public Color rarity3Color;
    public Color rarity4Color;

    /**********************  EXPANSION SPRITES **********************/

    public Sprite basicExpansionSprite;

    public Sprite expansion1Sprite;

    /**********************  BOOSTER SPRITES **********************/

    public Sprite[] shopBoosterSprites; // 0: for 1 booster, 1: up to 4 boosters, 2: up to 6 boosters, 3: up to 15 boosters, 4: up to 50 boosters, 5: more than 50 boosters

    /// <summary>
    /// The "from" thresholds in this comment are the ones the army overload of GetBoosterSprite
    /// applies to every army array here, and also to shopBoosterSprites when the army has no array
    /// of its own.
    /// </summary>
    public Sprite[] shopBoosterSpritesElf; // 0: fewer than 3 boosters, 1: from 3 boosters, 2: from 5 boosters, 3: from 10 boosters, 4: from 40 boosters, 5: from 100 boosters
    public Sprite[] shopBoosterSpritesOrc;
    public Sprite[] shopBoosterSpritesVampire;
    public Sprite[] shopBoosterSpritesNecro;
    public Sprite[] shopBoosterSpritesKnight;
    public Sprite[] shopBoosterSpritesWatcher;

    public float nonMinionDescYPos;
    public float minionDescYPos;

    /// <summary>
    /// Picks the generic booster art by upper bounds checked from smallest up. For example,
    /// quantity 5 fails &lt;= 4 and passes &lt;= 6, giving index 2. Zero and negative counts land
    /// on index 0 and anything above 50 on index 5, so shopBoosterSprites must hold six entries.
    /// </summary>
    public Sprite GetBoosterSprite(int quantity)
    {
        if (quantity <= 1)
            return shopBoosterSprites[0];
        else if (quantity <= 4)
            return shopBoosterSprites[1];
        else if (quantity <= 6)
            return shopBoosterSprites[2];
        else if (quantity <= 15)
            return shopBoosterSprites[3];
        else if (quantity <= 50)
            return shopBoosterSprites[4];
        else
            return shopBoosterSprites[5];
    }

    /// <summary>
    /// Starts from shopBoosterSprites and swaps in the army's own array for the six listed armies.
    /// Any other army, None included, therefore reuses the generic array but with this overload's
    /// thresholds rather than those of the single-argument version.
    /// </summary>
    public Sprite GetBoosterSprite(int quantity, CardArmy army)
    {
        Sprite[] armyShopBoosterSprites = shopBoosterSprites;
        switch (army)
        {
            case CardArmy.Elves: armyShopBoosterSprites = shopBoosterSpritesElf; break;
            case CardArmy.Orcs: armyShopBoosterSprites = shopBoosterSpritesOrc; break;
            case CardArmy.Vampires: armyShopBoosterSprites = shopBoosterSpritesVampire; break;
            case CardArmy.Undead: armyShopBoosterSprites = shopBoosterSpritesNecro; break;
            case CardArmy.Knight: armyShopBoosterSprites = shopBoosterSpritesKnight; break;
            case CardArmy.Watcher: armyShopBoosterSprites = shopBoosterSpritesWatcher; break;
        }
        // Thresholds are checked from largest down, and each also requires the array to be long
        // enough, so a short array caps the result at its last usable index. For example, quantity
        // 120 with a four-entry array skips indexes 5 and 4 and returns index 3. Index 0 is the
        // final fallback, so each array needs at least one entry.
        if (quantity >= 100 && armyShopBoosterSprites.Length >= 6)
            return armyShopBoosterSprites[5];
        else if (quantity >= 40 && armyShopBoosterSprites.Length >= 5)
            return armyShopBoosterSprites[4];
        else if (quantity >= 10 && armyShopBoosterSprites.Length >= 4)
            return armyShopBoosterSprites[3];
        else if (quantity >= 5 && armyShopBoosterSprites.Length >= 3)
            return armyShopBoosterSprites[2];
        else if (quantity >= 3 && armyShopBoosterSprites.Length >= 2)
            return armyShopBoosterSprites[1];
        else
            return armyShopBoosterSprites[0];
    }

    public Color GetCemeteryColor(bool isPlayer)
    {
        if (isPlayer)
            return cemeteryFriendlyColor;
        else
            return cemeteryEnemyColor;
    }


    /// <summary>
    /// Expansion1 and the later expansions listed with it all share expansion1Sprite; every other
    /// value falls to basicExpansionSprite.
    /// </summary>
    public Sprite GetExpansionSprite(CardExpansionType cardExpansion)
    {
        switch (cardExpansion)
        {
            case CardExpansionType.Expansion1:
                return expansion1Sprite;
            case CardExpansionType.BlackSky:
            case CardExpansionType.Kruhh1:
            case CardExpansionType.Kruhh2:
            case CardExpansionType.Kruhh3:
            case CardExpansionType.Kruhh4:
                return expansion1Sprite;
            default:
                return basicExpansionSprite;
        }
    }

    /// <summary>
    /// Rarities 1 to 4 map to their own colour; 0 and any out-of-range value, whether negative or
    /// above 4, use rarity0Color.
    /// </summary>
    public Color GetRarityColor(int cardRarity)
    {
        switch (cardRarity)
        {
            case 1:
                return rarity1Color;
            case 2:
                return rarity2Color;
            case 3:
                return rarity3Color;
            case 4:
                return rarity4Color;
            default:
                return rarity0Color;
        }
    }

    /// <summary>
    /// Both spell types share one light. An unknown type logs an error and returns the minion light
    /// rather than null.
    /// </summary>
    public Sprite GetCardLightSprite(CardTypeOptions cardType, int rarity)
    {
        switch (cardType)
        {
            case CardTypeOptions.hero:
                return warlordCardLight;
            case CardTypeOptions.minion:
                return minionCardLight;
            case CardTypeOptions.nonTargetSpell:
            case CardTypeOptions.targetedSpell:
                return spellCardLight;
            default:
                Debug.LogError("Trying to fetch unknown cardLightSprite for type " + cardType);
                return minionCardLight;
        }
    }

    /// <summary>
    /// Only minions depend on rarity here: rarity 3 gives minionCardSprite, while 4 or higher gives
    /// legendCardSprite. Unknown types log an error and fall back to the minion sprite.
    /// </summary>
    public Sprite GetCardSprite(CardTypeOptions cardType, int rarity)
    {
        switch (cardType)
        {
            case CardTypeOptions.hero:
                return heroCardSprite;
            case CardTypeOptions.minion:
                return rarity < 4 ? minionCardSprite : legendCardSprite;
            case CardTypeOptions.nonTargetSpell:
            case CardTypeOptions.targetedSpell:
                return spellCardSprite;
            default:
                Debug.LogError("Trying to fetch unknown cardSprite for type " + cardType);
                return minionCardSprite;
        }
    }

    /// <summary>
    /// Mirrors GetCardSprite with the "over" variants, using the same rarity cutoff of 4 and the
    /// same minion fallback for unknown types.
    /// </summary>
    public Sprite GetCardOverSprite(CardTypeOptions cardType, int rarity)
    {
        switch (cardType)
        {
            case CardTypeOptions.hero:
                return heroCardOverSprite;
            case CardTypeOptions.minion:
                return rarity < 4 ? minionCardOverSprite : legendCardOverSprite;
            case CardTypeOptions.nonTargetSpell:
            case CardTypeOptions.targetedSpell:
                return spellCardOverSprite;
            default:
                Debug.LogError("Trying to fetch unknown cardSprite for type " + cardType);
                return minionCardOverSprite;
        }
    }

    /// <summary>
    /// Unlike the card sprite lookups, spells and any other non-hero, non-minion types get
    /// normalFrameSprite with no error logged.
    /// </summary>
    public Sprite GetMinionFrameSprite(CardTypeOptions cardType, int rarity)
    {
        switch (cardType)
        {
            case CardTypeOptions.hero:
                return heroFrameSprite;
            case CardTypeOptions.minion:
                return rarity < 4 ? normalFrameSprite : legendFrameSprite;
            default:
                return normalFrameSprite;
        }
    }

    public Sprite GetMinionLightSprite(CardTypeOptions cardType, int rarity)
    {
        return normalLightSprite;
    }

    /// <summary>
    /// Rarity 4 and above reads index 1; anything lower, negatives included, reads index 0.
    /// </summary>
    public Sprite GetMinionInPlayFrameSprite(int cardRarity)
    {
        return cardRarity < 4 ? minionInPlayFrameSprite[0] : minionInPlayFrameSprite[1];
    }

    public Sprite GetMinionInHandFrameSprite(int cardRarity)
    {
        return cardRarity < 4 ? minionInHandFrameSprite[0] : minionInHandFrameSprite[1];
    }

    /// <summary>
    /// Elves map to DarkElfIconSprite; every army without a case here gets NeutralIconSprite.
    /// </summary>
    public Sprite GetArmyIconSprite(CardArmy army)
    {
        switch (army)
        {
            case CardArmy.Elves:
                return DarkElfIconSprite;
            case CardArmy.Orcs:
                return OrcIconSprite;
            case CardArmy.Vampires:
                return VampireIconSprite;
            case CardArmy.Undead:
                return UndeadIconSprite;
            case CardArmy.Knight:
                return KnightIconSprite;
            case CardArmy.Watcher:
                return WatcherIconSprite;
            default:
                return NeutralIconSprite;
        }
    }

    /// <summary>
    /// Only one icon is returned, chosen by a fixed priority: coward, then ranged, then blood link,
    /// then backlash, else the generic icon. A card that is both ranged and blood-linked therefore
    /// shows the ranged icon. When the card's currentBlock flag is set, the NoFrame variant of the
    /// chosen icon is returned instead.
    /// </summary>
    public Sprite GetAbilityIconSprite(CardScript card)
    {
        if (card.currentCoward)
            return card.currentBlock ? cowardIconNoFrame : cowardIcon;
        else if (card.currentRanged)
            return card.currentBlock ? rangedIconNoFrame : rangedIcon;
        else if (card.currentBloodLink)
            return card.currentBlock ? bloodLinkIconNoFrame : bloodLinkIcon;
        else if (card.backlash)
            return card.currentBlock ? backlashIconNoFrame : backlashIcon;
        else
            return card.currentBlock ? genericAbilityIconNoFrame : genericAbilityIcon;
    }

    /// <summary>
    /// Uses the same army mapping as GetArmyIconSprite but returns a tint colour. Armies outside
    /// the six named ones, including None, get neutralCardColor.
    /// </summary>
    public Color GetCardColor(CardArmy army)
    {
        switch (army)
        {
            case CardArmy.Orcs:
                return orcCardColor;
            case CardArmy.Elves:
                return elfCardColor;
            case CardArmy.Vampires:
                return vampireCardColor;
            case CardArmy.Undead:
                return undeadCardColor;
            case CardArmy.Knight:
                return knightCardColor;
            case CardArmy.Watcher:
                return watcherCardColor;
            default:
                return neutralCardColor;
        }
    }
}
