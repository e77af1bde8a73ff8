// Timed event enums of the game: event and stage types, map locations, battle backgrounds, prizes.

public enum TimedEventType { Campaign, Tournament, ClosedDeck, WarlordUnlock, MineUnlock }

public enum TimedEventStageType { NormalAI, BossAI, NormalPrize, SpecialPrize, RankedHuman, NonRankedHuman, ClosedDeck, ClosedDeckFinal }

public enum EventLocation { City, Forest, Mountains, Swamp, Mines, Arena }

public enum EventBattleBg { None, RandomBg = None, Elf, Orc, Vampire, Necromancer, Dragon, Dungeon, Mines, SpiderQueen, Arena, Larton, TohrrEdoh, Emserin, Lava, Mausoleum, BlackSky, Knight, Watcher }

public enum EventPrizeType { Booster, ArmyBooster, Gems, Gold, IndividualCard, RandomCard, WarlordUnlock, MineUnlock }

public enum EventPrizeSprite { Default, Coffer, GoldenCoffer }
