/*
 * A ScriptableObject asset holding the art for timed events: stage markers, prize icons, battle
 * backgrounds, map icons and intro images. Its lookups turn an event's background, stage type,
 * event data, prize type or army into one of those sprites. The fallbacks differ when nothing
 * matches: the intro and background lookups log a warning and return a default sprite, the stage
 * and prize lookups fall back without logging, and the map icon lookup returns null. GetBgSprite
 * alone is random, resolving EventBattleBg.None to a randomly chosen background.
 */
using UnityEngine;

public class EventSprites : ScriptableObject
{
    /********************** EVENT MENU SPRITES **********************/

    public Sprite eventIntroSprite;

    public Sprite stageFinishedSprite;
    public Sprite stageFailedSprite;
    public Sprite stageCurrentSprite;

    public Sprite normalPrizeStageSprite;
    public Sprite specialPrizeStageSprite;
    public Sprite normalEnemyStageSprite;
    public Sprite bossEnemyStageSprite;
    public Sprite rankedHumanStageSprite;
    public Sprite nonRankedHumanStageSprite;

    public Sprite closedCofferSprite;
    public Sprite openCofferSprite;

    /// <summary>
    /// GetPrizeSprite chooses among these army variants for ArmyBooster prizes; the Necro sprite is
    /// the one used for the Undead army.
    /// </summary>
    public Sprite boosterPrizeSprite;
    public Sprite boosterPrizeSpriteElf;
    public Sprite boosterPrizeSpriteOrc;
    public Sprite boosterPrizeSpriteVampire;
    public Sprite boosterPrizeSpriteNecro;
    public Sprite boosterPrizeSpriteKnight;
    public Sprite boosterPrizeSpriteWatcher;
    public Sprite gemsPrizeSprite;
    public Sprite goldPrizeSprite;
    public Sprite minesPrizeSprite;
    public Sprite randomCardSprite;

    /********************** STAGE BATTLE BG SPRITES **********************/

    public Sprite elfBattleBg;
    public Sprite orcBattleBg;
    public Sprite vampireBattleBg;
    public Sprite necromancerBattleBg;
    public Sprite dungeonBattleBg;
    public Sprite dragonBattleBg;
    public Sprite minesBattleBg;
    public Sprite spiderQueenBattleBg;
    public Sprite arenaBattleBg;
    public Sprite lartonBattleBg;
    public Sprite tohrrEdohBattleBg;
    public Sprite emserinBattleBg;
    public Sprite lavaBattleBg;
    public Sprite mausoleumBattleBg;
    public Sprite blackskyBattleBg;
    public Sprite knightBattleBg;
    public Sprite watcherBattleBg;
    /********************** MAP SPRITES **********************/

    public Sprite tournamentMapIcon;

    public Sprite elfMapIcon;
    public Sprite orcMapIcon;
    public Sprite vampireMapIcon;
    public Sprite undeadMapIcon;
    public Sprite knightMapIcon;
    public Sprite watcherMapIcon;

    public Sprite minesMapIcon;

    /********************** EVENT INTRO SPRITES **********************/

    public Sprite elfIntro;
    public Sprite orcIntro;
    public Sprite vampireIntro;
    public Sprite spiderQueenIntro;
    public Sprite dragonIntro;
    public Sprite minesIntro;
    public Sprite arenaIntro;
    public Sprite lartonIntro;
    public Sprite tohrrEdohIntro;
    public Sprite emserinIntro;
    public Sprite lavaIntro;
    public Sprite mausoleumIntro;
    public Sprite blackskyIntro;
    public Sprite knightIntro;
    public Sprite watcherIntro;

    /// <summary>
    /// The Necromancer and Dungeon backgrounds have no intro case, so they, like None or any other
    /// unlisted value, log a warning and get the generic eventIntroSprite.
    /// </summary>
    public Sprite GetEventIntro(EventBattleBg bg)
    {
        switch (bg)
        {
            case EventBattleBg.Elf:
                return elfIntro;
            case EventBattleBg.Orc:
                return orcIntro;
            case EventBattleBg.Vampire:
                return vampireIntro;
            case EventBattleBg.Dragon:
                return dragonIntro;
            case EventBattleBg.Mines:
                return minesIntro;
            case EventBattleBg.Arena:
                return arenaIntro;
            case EventBattleBg.SpiderQueen:
                return spiderQueenIntro;
            case EventBattleBg.Larton:
                return lartonIntro;
            case EventBattleBg.TohrrEdoh:
                return tohrrEdohIntro;
            case EventBattleBg.Emserin:
                return emserinIntro;
            case EventBattleBg.Lava:
                return lavaIntro;
            case EventBattleBg.Mausoleum:
                return mausoleumIntro;
            case EventBattleBg.BlackSky:
                return blackskyIntro;
            case EventBattleBg.Knight:
                return knightIntro;
            case EventBattleBg.Watcher:
                return watcherIntro;
            default:
                Debug.LogWarning("Can't find event intro sprite for " + bg);
                return eventIntroSprite;
        }
    }

    /// <summary>
    /// Closed-deck stages reuse the AI enemy markers: ClosedDeck looks like a normal enemy and
    /// ClosedDeckFinal like a boss. Any other stage type gets the normal enemy marker without a
    /// warning.
    /// </summary>
    public Sprite GetStageSprite(TimedEventStageType stageType)
    {
        switch (stageType)
        {
            case TimedEventStageType.NormalPrize:
                return normalPrizeStageSprite;
            case TimedEventStageType.SpecialPrize:
                return specialPrizeStageSprite;
            case TimedEventStageType.NormalAI:
            case TimedEventStageType.ClosedDeck:
                return normalEnemyStageSprite;
            case TimedEventStageType.BossAI:
            case TimedEventStageType.ClosedDeckFinal:
                return bossEnemyStageSprite;
            case TimedEventStageType.RankedHuman:
                return rankedHumanStageSprite;
            case TimedEventStageType.NonRankedHuman:
                return nonRankedHumanStageSprite;
            default:
                return normalEnemyStageSprite;
        }
    }

    /// <summary>
    /// Returns null rather than a default sprite when no icon fits, so callers must check the
    /// result. Campaign events are keyed by the army they are exclusive to, and warlord-unlock
    /// events by the army that must not be owned.
    /// </summary>
    public Sprite GetEventMapIcon(DisplayedEvent displayedEvent)
    {
        switch (displayedEvent.eventMainData.GetEventType())
        {
            case TimedEventType.Campaign:
                switch (displayedEvent.eventMainData.GetExclusiveForArmy())
                {
                    case CardArmy.Elves:
                        return elfMapIcon;
                    case CardArmy.Orcs:
                        return orcMapIcon;
                    case CardArmy.Vampires:
                        return vampireMapIcon;
                    case CardArmy.Undead:
                        return undeadMapIcon;
                    case CardArmy.Knight:
                        return knightMapIcon;
                    case CardArmy.Watcher:
                        return watcherMapIcon;
                }
                // Reached when the exclusive army matches none of the six armies; the break leads
                // to the null return below.
                break;
            case TimedEventType.WarlordUnlock:
                switch (displayedEvent.eventMainData.GetMustNotOwnArmy())
                {
                    case CardArmy.Elves:
                        return elfMapIcon;
                    case CardArmy.Orcs:
                        return orcMapIcon;
                    case CardArmy.Vampires:
                        return vampireMapIcon;
                    case CardArmy.Undead:
                        return undeadMapIcon;
                    case CardArmy.Knight:
                        return knightMapIcon;
                    case CardArmy.Watcher:
                        return watcherMapIcon;
                }
                // Reached when the must-not-own army matches none of the six armies; this also
                // ends in the null return.
                break;
            case TimedEventType.Tournament:
            case TimedEventType.ClosedDeck:
                return tournamentMapIcon;
            case TimedEventType.MineUnlock:
                return minesMapIcon;
        }
        // Also reached by any event type not listed above.
        return null;
    }

    /// <summary>
    /// Only ArmyBooster looks at cardArmy. With the default None or any unlisted army it shows the
    /// plain booster art, and so does an unknown prize type.
    /// </summary>
    public Sprite GetPrizeSprite(EventPrizeType prizeType, EventPrizeSprite prizeSprite, CardArmy cardArmy = CardArmy.None)
    {
        switch (prizeType)
        {
            case EventPrizeType.Booster:
                return boosterPrizeSprite;
            case EventPrizeType.ArmyBooster:
                switch (cardArmy)
                {
                    case CardArmy.Elves:
                        return boosterPrizeSpriteElf;
                    case CardArmy.Orcs:
                        return boosterPrizeSpriteOrc;
                    case CardArmy.Vampires:
                        return boosterPrizeSpriteVampire;
                    case CardArmy.Undead:
                        return boosterPrizeSpriteNecro;
                    case CardArmy.Knight:
                        return boosterPrizeSpriteKnight;
                    case CardArmy.Watcher:
                        return boosterPrizeSpriteWatcher;
                    default:
                        return boosterPrizeSprite;
                }
            case EventPrizeType.Gems:
                return gemsPrizeSprite;
            case EventPrizeType.Gold:
                return goldPrizeSprite;
            case EventPrizeType.MineUnlock:
                return minesPrizeSprite;
            case EventPrizeType.RandomCard:
                return randomCardSprite;
            default:
                return boosterPrizeSprite;
        }
    }

    /// <summary>
    /// Undead maps to the necromancer background. Unlisted armies, None included, log a warning and
    /// get the elf background, whereas GetBgSprite falls back to the necromancer one.
    /// </summary>
    public Sprite GetArmyBgSprite(CardArmy army)
    {
        switch (army)
        {
            case CardArmy.Elves:
                return elfBattleBg;
            case CardArmy.Orcs:
                return orcBattleBg;
            case CardArmy.Vampires:
                return vampireBattleBg;
            case CardArmy.Undead:
                return necromancerBattleBg;
            case CardArmy.Knight:
                return knightBattleBg;
            case CardArmy.Watcher:
                return watcherBattleBg;
            default:
                Debug.LogWarning("Undefined GetArmyBgSprite for army " + army);
                return elfBattleBg;
        }
    }

    /// <summary>
    /// Treats None as "pick any" and resolves it before the lookup, so repeated None requests can
    /// return different backgrounds.
    /// </summary>
    public Sprite GetBgSprite(EventBattleBg bg)
    {
        if (bg == EventBattleBg.None)
        {
            // Random.Range with int arguments excludes its upper bound, so rand falls between 1
            // and names.Length - 1 and never picks index 0 of GetNames, which lists names ordered
            // by their underlying values. With 18 names, for example, rand is 1 to 17. The chosen
            // name is then parsed back into the enum.
            string[] names = System.Enum.GetNames(typeof(EventBattleBg));
            int rand = Random.Range(1, names.Length);
            // If the enum had only one name, Range(1, 1) would return 1, this check would fail,
            // and bg would stay None and reach the default branch.
            if (rand < names.Length)
                bg = (EventBattleBg)System.Enum.Parse(typeof(EventBattleBg), names[rand]);
        }
        switch (bg)
        {
            case EventBattleBg.Elf:
                return elfBattleBg;
            case EventBattleBg.Orc:
                return orcBattleBg;
            case EventBattleBg.Vampire:
                return vampireBattleBg;
            case EventBattleBg.Necromancer:
                return necromancerBattleBg;
            case EventBattleBg.Dragon:
                return dragonBattleBg;
            case EventBattleBg.Dungeon:
                return dungeonBattleBg;
            case EventBattleBg.Mines:
                return minesBattleBg;
            case EventBattleBg.SpiderQueen:
                return spiderQueenBattleBg;
            case EventBattleBg.Arena:
                return arenaBattleBg;
            case EventBattleBg.Larton:
                return lartonBattleBg;
            case EventBattleBg.TohrrEdoh:
                return tohrrEdohBattleBg;
            case EventBattleBg.Emserin:
                return emserinBattleBg;
            case EventBattleBg.Lava:
                return lavaBattleBg;
            case EventBattleBg.Mausoleum:
                return mausoleumBattleBg;
            case EventBattleBg.BlackSky:
                return blackskyBattleBg;
            case EventBattleBg.Knight:
                return knightBattleBg;
            case EventBattleBg.Watcher:
                return watcherBattleBg;
            // Reached by any value without a case here, which logs a warning and uses the
            // necromancer background.
            default:
                Debug.LogWarning("Can't find GetBgSprite for " + bg);
                return necromancerBattleBg;
        }
    }
}
