/*
 * Holds game-wide settings, limits and login state in static fields, and turns game enums and card
 * data into display text. Most text helpers build an I2 localization term key from a fixed prefix
 * plus an enum name or data field. When no translation comes back, they fall back to the raw name,
 * a placeholder or an empty string. GetEffectDesc builds its text from TraitNameToString and
 * CardRaceToString when an effect has no text of its own. GetStaticSound reads the shared
 * soundCollection field and returns null until something assigns it.
 */
using UnityEngine;
using UnityEngine.UI;
using PlayFab.ClientModels;
using PlayFab;
using I2.Loc;


public class GameStaticData 
{
	public static readonly float  devWaitForHumanSec			= 3f;

	public const int deckSize	= 30;

    public static bool showPlaceholderSign = true;

    public static float camResAdjust		= 1f;
	public static float normalCamSize		= 6.67f;
	public static float normalPerspectiveCamField			= 41f;
	public static float aspectAdjustNorm		= 1f;

	public static bool musicOn					= true;
	public static bool soundFxOn				= true;
	public static bool notificationsOn			= true;

	public static  string loginName;
	public static  string loginPassword;
	public static string playerNameOnline = string.Empty;
	public static  string gpgsId;

	public static float timeToDisconnectAfterPause = 8f;
	public static float    waitForLogin					= 30f;

    public static bool firstLaunch                      = true;
    
	/// <summary>
	/// Both tables have five entries, indexes 0 to 4, and index 0 is worth 0. From index 1 to 3,
	/// each buy price equals the sell price one index higher: cardBuyValue[1] is 20, the same as
	/// cardSellValue[2]. readonly only stops the arrays from being replaced, not their elements
	/// from being written.
	/// </summary>
	public static readonly int[]   cardSellValue				= {0,5,20,100,400};
	public static readonly int[]   cardBuyValue				= {0,20,100,400,1600};

    public static readonly int packBoxSize = 10;
    public static readonly int numDifferentPacks = 15;
    public static readonly float buttonBlinkTime = 0.8f;
    public static int customDeckCreationDeckIndex = -1;
    public static readonly int DefaultLayer = 0;
    public static readonly int AboveShaderElementLayer = 20;
    public static readonly int cardsPerPack = 5;
    public static readonly int eliteRankEntryPoint = 100;
    public static readonly int maxCardsCopiesInDeck = 2;
    public static readonly int secondArmyExtraCost = 2;
    public static readonly int minLevelForRanked = 1;
    public static readonly int minLevelForPractice = 1;
    public static readonly int maxMinInBackground = 5;
    public static readonly int maxHoursLoggedIn = 16;
    public static readonly int referralPromotionPacks = 3;
    public static readonly int costOfRefreshClosedDecks = 50;

    public static readonly int maxActiveQuests = 3;

    /// <summary>
    /// Has no setter and always returns 0, so any branch on it elsewhere takes the same path on
    /// every build.
    /// </summary>
    public static int buildEnv {
        get { return 0; }
    }

    public static readonly int nullDummyValue = -10000000;
    public static readonly string playFabCatalog = "2";

    /// <summary>
    /// Blanks the fields to string.Empty rather than null. ClearLoginDetails(false) clears name,
    /// password and online name but keeps gpgsId.
    /// </summary>
    public static void ClearLoginDetails(bool alsoGPGS = true)
	{
		loginPassword = string.Empty;
		loginName = string.Empty;
		playerNameOnline = string.Empty;
		if (alsoGPGS) {
			gpgsId = string.Empty;
		}
	}

	/// <summary>
	/// Any army value not named below, Neutral included, gets the Neutral name.
	/// </summary>
	public static string CardArmyToString(CardArmy army)
	{
		switch (army)
		{
		case CardArmy.Elves:
            return ScriptLocalization.Get("MainMenu/General/ArmyName/Elves");
		case CardArmy.Orcs:
			return ScriptLocalization.Get("MainMenu/General/ArmyName/Orcs");
		case CardArmy.Vampires:
			return ScriptLocalization.Get("MainMenu/General/ArmyName/Vampires");
		case CardArmy.Undead:
			return ScriptLocalization.Get("MainMenu/General/ArmyName/Undead");
        case CardArmy.Knight:
            return ScriptLocalization.Get("MainMenu/General/ArmyName/Knight");
        case CardArmy.Watcher:
            return ScriptLocalization.Get("MainMenu/General/ArmyName/Watcher");
        default:
            return ScriptLocalization.Get("MainMenu/General/ArmyName/Neutral");
		}
	}

    /// <summary>
    /// The term key is the enum's name under "PlayfabErrors/", and each call is logged. If the
    /// translation is null or empty, the code itself becomes the text, for example "Error " + code
    /// + " (Not localized)".
    /// </summary>
    public static string GetLocalizedPlayfabError(PlayFabErrorCode error)
    {
        Debug.Log("GetLocalizedPlayfabError: " + error);
        var returnS = ScriptLocalization.Get("PlayfabErrors/" + error);
        return (string.IsNullOrEmpty(returnS) ? ("Error " + error + " (Not localized)") : returnS);
    }

    /// <summary>
    /// Gives each known army a fixed rank from 101 to 107 for sorting, with Neutral first and
    /// Watcher last. An unknown value logs an error and returns its own integer value, so it sorts
    /// before all known armies only if that value is below 101.
    /// </summary>
    public static int GetArmyOrder(CardArmy army)
    {
        switch (army)
        {
            case CardArmy.Neutral:
                return 101;
            case CardArmy.Knight:
                return 102;
            case CardArmy.Vampires:
                return 103;
            case CardArmy.Orcs:
                return 104;
            case CardArmy.Elves:
                return 105;
            case CardArmy.Undead:
                return 106;
            case CardArmy.Watcher:
                return 107;
            default:
                Debug.LogError("Can't find GetArmyOrder for army " + army);
                return (int) army;
        }
    }

    /// <summary>
    /// Gems and Gold add the quantity after a space. Both booster kinds use the singular term only
    /// when the quantity is exactly 1, so 0 or 3 get the plural. A non-Neutral army switches to the
    /// army-specific wording. An unknown category logs an error and returns an empty string.
    /// </summary>
    public static string GetShopItemDesc(ShopItem shopItem)
    {
        switch (shopItem.itemData.itemCategory)
        {
            case ShopItemCategory.Gems:
                return ScriptLocalization.Get("MenuShop/ItemDescription/Gems") + " " + (shopItem.itemData.itemQuantity);
            case ShopItemCategory.NormalBooster:
                if (shopItem.itemData.itemArmy != CardArmy.Neutral)
                {
                    return shopItem.itemData.itemQuantity == 1 ? ScriptLocalization.Get("MenuShop/ItemDescription/OneArmyBooster") : ScriptLocalization.Get("MenuShop/ItemDescription/ArmyBoosters");
                }
                else
                    return shopItem.itemData.itemQuantity == 1 ? ScriptLocalization.Get("MenuShop/ItemDescription/OneBoosterPack") : ScriptLocalization.Get("MenuShop/ItemDescription/BoosterPacks");
            case ShopItemCategory.Gold:
                return ScriptLocalization.Get("MenuShop/ItemDescription/Gold") + " " + shopItem.itemData.itemQuantity;
            case ShopItemCategory.IndividualCards:
                return ScriptLocalization.Get("MenuShop/ItemDescription/InvididualCard");
            case ShopItemCategory.PremiumBooster:
                if (shopItem.itemData.itemArmy != CardArmy.Neutral)
                {
                    return shopItem.itemData.itemQuantity == 1 ? ScriptLocalization.Get("MenuShop/ItemDescription/OnePremiumArmyBooster") : ScriptLocalization.Get("MenuShop/ItemDescription/PremiumArmyBoosters");
                }
                else
                    return shopItem.itemData.itemQuantity == 1 ? ScriptLocalization.Get("MenuShop/ItemDescription/OnePremiumBooster") : ScriptLocalization.Get("MenuShop/ItemDescription/PremiumBoosters");
            case ShopItemCategory.WarlordUnlock:
                return ScriptLocalization.Get("MenuShop/ItemDescription/WarlordUnlock");
            default:
                Debug.LogError("Can't find GetShopItemDesc for itemCategory " + shopItem.itemData.itemCategory);
                return string.Empty;
        }
    }

    /// <summary>
    /// Static and null until assigned; while it is null, GetStaticSound returns null for every
    /// request.
    /// </summary>
    public static SoundAssetCollection soundCollection;

    /// <summary>
    /// Returns null when no collection is set, when sound effects are off, or for
    /// ButtonSounds.none, so callers must handle null. Some names differ between the enum and the
    /// collection: selectButton plays selectItem and intro plays gameIntro.
    /// </summary>
    public static SoundAsset GetStaticSound(ButtonSounds buttonSound)
    {
        if (soundCollection == null ||
            !soundFxOn)
        {
            return null;
        }
        switch (buttonSound)
        {
            case ButtonSounds.none:
                return null;
            case ButtonSounds.smallButton:
                return soundCollection.smallButton;
            case ButtonSounds.normalButton:
                return soundCollection.normalButton;
            case ButtonSounds.infoButton:
                return soundCollection.infoButton;
            case ButtonSounds.selectButton:
                return soundCollection.selectItem;
            case ButtonSounds.popupNormal:
                return soundCollection.popupNormal;
            case ButtonSounds.popupPrize:
                return soundCollection.popupPrize;
            case ButtonSounds.popupSubtle:
                return soundCollection.popupSubtle;
            case ButtonSounds.tutorialTip:
                return soundCollection.tutorialTip;
            case ButtonSounds.intro:
                return soundCollection.gameIntro;
            case ButtonSounds.prebattleTipOpen:
                return soundCollection.preBattleTipOpen;
            case ButtonSounds.prebattleTipClose:
                return soundCollection.preBattleTipClose;
            default:
                Debug.LogError("Can't find buttonSound " + buttonSound);
                return null;
        }
    }

    /// <summary>
    /// CardRace.None gives an empty string without a lookup, and any other race is looked up under
    /// "Card_Race/".
    /// </summary>
    public static string CardRaceToString(CardRace race)
    {
        switch (race)
        {
            case CardRace.None:
                return string.Empty;
            default:
                return ScriptLocalization.Get("Card_Race/" + race);
        }
    }

    /// <summary>
    /// Uses the same "Card_Race/" prefix as CardRaceToString, so spell type names are read from the
    /// race term group.
    /// </summary>
    public static string SpellTypeToString(SpellType spellType)
    {
        switch (spellType)
        {
            case SpellType.None:
                return string.Empty;
            default:
                return ScriptLocalization.Get("Card_Race/" + spellType);
        }
    }

    /// <summary>
    /// Reads the translation through LocalizationManager.GetTermTranslation and falls back to the
    /// enum name when it is null or empty.
    /// </summary>
    public static string TraitNameToString(DefinedTrait ability)
    {
        string locStr = LocalizationManager.GetTermTranslation("Card_Trait/" + ability);
        if (string.IsNullOrEmpty(locStr))
        {
            locStr = ability.ToString();
        }
        return locStr;
    }


    /// <summary>
    /// Looks up descriptions under "CardTraitDescription/" and falls back to the bare enum name,
    /// which is the same text TraitNameToString gives when it has no translation.
    /// </summary>
    public static string GetTraitDesc(DefinedTrait trait)
    {
        string locStr = LocalizationManager.GetTermTranslation("CardTraitDescription/" + trait);
        if (string.IsNullOrEmpty(locStr))
        {
            locStr = trait.ToString();
        }

        return locStr;
    }

    public static string GetEffectName(CardEffect effect)
    {
        // Looks up the effect under the card-name terms and falls back to effectName itself.
        string locStr = ScriptLocalization.Get("Card_Name/" + effect.effectName);
        return string.IsNullOrEmpty(locStr) ? effect.effectName: locStr;
    }

    /// <summary>
    /// A non-empty effectText is treated as a term key under "Card_Abilities/". Its translation
    /// goes through SupportMethods.ModifyLocalization, and if the result is empty the raw key is
    /// shown. Otherwise the text is built from buffType.
    /// </summary>
    public static string GetEffectDesc(CardEffect effect)
    {
        if (effect.effectText != string.Empty)
        {
            string locStr = SupportMethods.ModifyLocalization(ScriptLocalization.Get("Card_Abilities/" + effect.effectText));
            return string.IsNullOrEmpty(locStr) ? effect.effectText : locStr;
        }
        else
        {
            string effectDescText = string.Empty;

            switch (effect.buffType)
            {
                case BuffType.addStats:
                    // Only positive values get a "+" sign: attackChange 2 and healthChange -1 give
                    // "+2 / -1", and 0 shows as "0".
                    string attText = effect.attackChange > 0 ? "+" + effect.attackChange : effect.attackChange.ToString();
                    string healthText = effect.healthChange > 0 ? "+" + effect.healthChange : effect.healthChange.ToString();

                    effectDescText = attText + " / " + healthText;
                    break;
                case BuffType.addTrait:
                    // Only magic resistance shows an amount: with magicResistance 3 the text is
                    // "+3 " followed by the trait name.
                    if (effect.trait == DefinedTrait.magicResistance)
                    {
                        effectDescText += "+" + effect.magicResistance + " ";
                    }
                    effectDescText += TraitNameToString(effect.trait);

                    break;
                case BuffType.removeTrait:
                    effectDescText = ScriptLocalization.Get("Battle/Effect/RemoveTrait") + ": " + TraitNameToString(effect.trait);
                    break;
                case BuffType.swapStats:
                    effectDescText = ScriptLocalization.Get("Battle/Effect/SwapStats");
                    break;
                case BuffType.changeRace:
                    effectDescText = ScriptLocalization.Get("Battle/Effect/NewRace") + ": " + CardRaceToString(effect.newRace);
                    break;
            }
            // A buffType with no case above leaves the text as an empty string.
            return effectDescText;
        }
    }

    public static DamageInfo emptyDamageInfo;
}
