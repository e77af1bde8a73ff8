// The achievements the game tracks and one achievement's progress as the popup shows it.
public enum AvailableAchievements
{
    Register,
    Campaign,
    CollectCards,
    PlayRank,
    WinRank,
    ArenaRuns,
    ArenaWins
}

public class AchievementProgress
{
    public AvailableAchievements achievement;
    public int currentRank;
    public int currentProgress;
    public int currentTarget;
    public int currentGemsPrize;
    public bool showProgress;
}
