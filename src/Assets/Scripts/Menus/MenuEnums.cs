// Menu enums of the game: scenes, play modes, connection and login states, sharing, shop categories, skills, news, quests, promotions.

public enum CurrentScene { Login, MainMenu, DeckMenu, ShopMenu, Battle }

/// <summary>
/// Gives a scene name for menu code, resolving to CurrentScene.MainMenu.
/// </summary>
public static class GameScene
{
    public const CurrentScene MenuScene = CurrentScene.MainMenu;
}

/// <summary>
/// The Practice, Casual and Ranked names are kept as they are, and other code refers to them by
/// these names.
/// </summary>
public enum PlayModes { Practice, Casual, Ranked, ClosedDeck, Dungeon, Tournament, Tutorial, OfflinePractice, CutScene }

public enum ConnectionStatus { undefined, disconnected, changing, connected, lobby, inRoom }

public enum LoginError { PlayfabError, PlayfabErrorCode, InvalidAccountVersion, UpdateAvailable }

public enum ShareLocation { Unknown, storeBooster, storeBox, endMatch, referral, profile }

/// <summary>
/// Boosters is a separate member from the three single booster kinds.
/// </summary>
public enum ShopItemCategory { Gems, Gold, IndividualCards, BasicBooster, NormalBooster, PremiumBooster, Boosters, WarlordUnlock }

public enum SkillState { Blocked, Unblocked, Selected }

public enum NewsMessageType { normal, balanceChanges }

public enum QuestEventType { Created, Completed, Cancelled }

public enum Promotions { Referral }

public enum BalanceChangeType { cost, attack, health, description, activeAbility1, activeAbility2, activeAbility3 }
