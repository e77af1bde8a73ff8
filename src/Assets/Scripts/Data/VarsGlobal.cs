// The game's global tuning object (ScriptableObject): battle timings, scales, positions, action priorities and the hero level table by XP.
using UnityEngine;

/// <summary>
/// Field initializers are only the defaults of a newly created asset; values saved in the asset
/// replace them when it loads.
/// </summary>
public class VarsGlobal : ScriptableObject
{
    /// <summary>
    /// Starts from the shared deck-size constant, but the value saved in the asset is the one that
    /// is read.
    /// </summary>
    public int deckSize = GameStaticData.deckSize;
    public float inDeckOffsetPerCard = 0.02f;
    public float deckCardScale = 0.6f;
    public float inHandCardScale = 0.8f;
    public float cardDrawnScale = 1.2f;
    public float cardMulliganScale = 1.2f;
    public float cardInHandMovingScale = 0.9f;
    public float cardInHandShownHeight = 3f;
    public float cardInHandShownExtraHeightAdj = 0.5f;
    public Vector3 playerCardDrawnPos = new Vector3(6f, -2f, 0f);
    public Vector3 enemyCardDrawnPos = new Vector3(6f, 2f, 0f);
    public Vector2 playerFatiguePos = new Vector2(0f, -2f);
    public Vector2 enemyFatiguePos = new Vector2(0f, 2f);
    public float minHeightToPlayCard = -3f;
    public float minMovementToPlayCard = 0.5f;
    public float mulliganTimeLimit = 20f;

    public Vector2 inHandColliderTotalSize = new Vector2(2f, 3f);
    public Vector2 inHandColliderTotalCenter = Vector2.zero;
    public Vector2 enemyColliderTotalSize = new Vector2(2f, 3f);
    public Vector2 enemyColliderTotalCenter = Vector2.zero;
    public Vector2 inPlayColliderSize = new Vector2(2f, 2f);
    public Vector2 inPlayColliderCenter = Vector2.zero;
    /// <summary>
    /// Hand colliders narrow and shift left as the hand grows: the width goes from 1.7 at six cards
    /// to 1 at ten, and the offset goes from -0.15 to -0.5.
    /// </summary>
    public float hand6cardsColliderXsize = 1.7f;
    public float hand6cardsColliderXOffset = -0.15f;
    public float hand7cardsColliderXsize = 1.5f;
    public float hand7cardsColliderXOffset = -0.25f;
    public float hand8cardsColliderXsize = 1.3f;
    public float hand8cardsColliderXOffset = -0.35f;
    public float hand9cardsColliderXsize = 1.15f;
    public float hand9cardsColliderXOffset = -0.42f;
    public float hand10cardsColliderXsize = 1f;
    public float hand10cardsColliderXOffset = -0.5f;

    public Vector2 playerHeroPos = new Vector2(0f, -4.2f);
    public Vector2 enemyHeroPos = new Vector2(0f, 4.2f);
    public float heroInPlayScale = 1f;
    public float minionInPlayScale = 0.9f;
    public float enemyUnitsScaleRatio = 1f;
    public float unitSummonedSizeFactor = 1.1f;
    public float attackingMinionSizeIncrease = 1.2f;
    public float portentialTargetMinionSizeIncrease = 1.1f;
    public float horizontalMinionMargin = 2.2f;
    public float verticalMinionMargin = 2.5f;
    public float attackMargin = 1f;
    public float spellPlayedScale = 1.2f;
    public Vector3 cardInCemeteryPos = new Vector3(-9f, 0f, 0f);
    public float cardInCemeteryScale = 0.5f;
    public int maxActionsInCemetery = 5;

    public float introStageStepTime = 0.4f;
    public float timeToShowHero = 1f;
    public float timeToSkipHeroesPhase = 3f;
    public float timeToDisplayEnemySkills = 0.5f;
    public float timeToDrawPlayerCard = 0.5f;
    public float timeToDrawEnemyCard = 0.4f;
    public float timeToPositionCard = 0.2f;
    public float timeToScaleIntoMoving = 0.2f;
    public float timeToDissolveMinionCard = 0.4f;
    public float timeToDissolveSpellCard = 0.6f;
    public float timeBeforeDissolveNonTargetSpellCard = 0.5f;
    public float timeBeforeDissolveTargetSpellCard = 0.3f;
    public float timeDisplayAbility = 0.3f;
    public float attackAnimRotTime = 2f;
    public float attackStepTime = 0.3f;
    public float rangedAttackTime = 0.3f;
    public float targettingAnimTime = 0.4f;
    public float minionReassembleTime = 0.3f;
    public float minionDeathTime = 0.4f;
    public float deathTimeMinionDuration = 0.5f;
    public float deathTimeWarlordDuration = 1.5f;
    public float growInCemeteryTime = 0.3f;
    public float cardTextBumpSize = 1.5f;
    public float cardTextBumpTime = 0.15f;
    public float damageTextBumpTime = 0.3f;
    public float damageAfterBumpTime = 0.3f;
    public float damageIconOriginalScale = 1f;
    public float damageTextOriginalScale = 1f;
    public float tipDuration = 4f;
    public int tipQueueSize = 3;
    public float waitForHumanBeforeAI = 3f;
    public int maxSecToReconnect = 20;

    public float hiddenCardSize = 0.8f;
    public float unhiddenCardSize = 1.2f;
    public float timeToRotateHiddenCard = 0.3f;
    public float timeToGrowHiddenCard = 0.5f;
    public float timeToGrowHiddenCardDelay = 0.1f;

    public int playerActionPriority = 0;
    public int turnEndPriority = 0;
    public int instantPriority = 1;
    public int backLashPriority = 2;
    public int deathPriority = 2;

    public RawCardScript unavailablePower;

    /// <summary>
    /// Entry i is the XP needed to reach level i + 1, so these 20 entries cover levels 1 to 20. The
    /// table must ascend, because GetHeroLevel stops at the first threshold that is not reached.
    /// </summary>
    public int[] heroLevelXP = { 0, 100, 250, 450, 700, 1000, 1400, 1900, 2500, 3200, 4000, 5000, 6200, 7600, 9200, 11000, 13000, 15500, 18500, 22000 };
    /// <summary>
    /// With levelsPerColor at 4, these five colours span levels 1 to 20, four levels each.
    /// </summary>
    public Color[] levelColors =
    {
        new Color(0.75f, 0.75f, 0.75f, 1f),
        new Color(0.3f, 0.8f, 0.3f, 1f),
        new Color(0.3f, 0.5f, 1f, 1f),
        new Color(0.7f, 0.3f, 0.9f, 1f),
        new Color(1f, 0.6f, 0.1f, 1f)
    };
    public int levelsPerColor = 4;

    /// <summary>
    /// The top level equals the number of table entries, and falls back to 1 when the table is null
    /// or empty.
    /// </summary>
    private int MaxHeroLevel
    {
        get { return (heroLevelXP == null || heroLevelXP.Length == 0) ? 1 : heroLevelXP.Length; }
    }

    /// <summary>
    /// Walks the thresholds from index 1 and stops at the first one not reached. Example: 500 XP
    /// passes 100, 250 and 450 but fails 700, giving level 4. Index 0 is never tested, so zero or
    /// negative XP is level 1, and anything at or above 22000 is level 20.
    /// </summary>
    public int GetHeroLevel(int expPoints)
    {
        int level = 1;
        if (heroLevelXP == null)
        {
            return level;
        }
        for (int i = 1; i < heroLevelXP.Length; i++)
        {
            if (expPoints >= heroLevelXP[i])
            {
                level = i + 1;
            }
            else
            {
                break;
            }
        }
        return level;
    }

    /// <summary>
    /// Returns the XP at which a level starts. Levels below 1 clamp to the first entry (0), and
    /// levels above the table clamp to the last entry (22000).
    /// </summary>
    public int GetHeroXP(int level)
    {
        if (heroLevelXP == null || heroLevelXP.Length == 0)
        {
            return 0;
        }
        int index = Mathf.Clamp(level - 1, 0, heroLevelXP.Length - 1);
        return heroLevelXP[index];
    }

    /// <summary>
    /// Returns the fraction of the way from the current level's start to the next level. Example:
    /// 500 XP is level 4, which spans 450 to 700, so (500 - 450) / 250 = 0.2. The top level always
    /// reports 1.
    /// </summary>
    public float GetProgressInLevel(int expPoints)
    {
        int level = GetHeroLevel(expPoints);
        if (level >= MaxHeroLevel)
        {
            return 1f;
        }
        int levelStart = GetHeroXP(level);
        int levelEnd = GetHeroXP(level + 1);
        // Covers a table that does not ascend, where the span would be zero or negative.
        if (levelEnd <= levelStart)
        {
            return 1f;
        }
        return Mathf.Clamp01((float)(expPoints - levelStart) / (levelEnd - levelStart));
    }

    /// <summary>
    /// Picks a colour band as (level - 1) / levelsPerColor in integer division, so level 9 gives 8
    /// / 4 = 2, the third colour. Levels below 1 count as 1, a levelsPerColor below 1 counts as 1,
    /// and levels past the last band reuse the last colour. With no colours the result is white.
    /// The alpha is always replaced by the argument.
    /// </summary>
    public Color GetLevelColor(int level, float alpha)
    {
        Color color = Color.white;
        if (levelColors != null && levelColors.Length > 0)
        {
            int index = Mathf.Clamp((Mathf.Max(level, 1) - 1) / Mathf.Max(levelsPerColor, 1), 0, levelColors.Length - 1);
            color = levelColors[index];
        }
        color.a = alpha;
        return color;
    }
}
