// The balance changes popup's slots: a rebalanced card and a rebalanced warlord skill, each listing what changed.
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;

public class RebalancedCardDisplay : BasicCardScript
{
    public TextMeshPro changesText;
    public List<BalanceChangeType> displayedChanges = new List<BalanceChangeType>();

    /// <summary>
    /// The list is copied so later edits by the caller do not change what is shown. Null shows as
    /// no changes.
    /// </summary>
    public void DisplayChanges(List<BalanceChangeType> changes)
    {
        displayedChanges = changes == null ? new List<BalanceChangeType>() : new List<BalanceChangeType>(changes);
        if (changesText != null)
        {
            changesText.text = RebalancedSkillSlot.DescribeChanges(displayedChanges);
        }
    }
}

public class RebalancedSkillSlot : PowerToDisplay
{
    public TextMeshPro unlockLevelText;
    public TextMeshPro changesText;
    public int unlockLevel;
    public List<BalanceChangeType> displayedChanges = new List<BalanceChangeType>();

    public void SetupUnlockLevel(int level)
    {
        unlockLevel = level;
        if (unlockLevelText != null)
        {
            unlockLevelText.text = level.ToString();
        }
    }

    public void DisplayChanges(List<BalanceChangeType> changes)
    {
        displayedChanges = changes == null ? new List<BalanceChangeType>() : new List<BalanceChangeType>(changes);
        if (changesText != null)
        {
            changesText.text = DescribeChanges(displayedChanges);
        }
    }

    /// <summary>
    /// Each change is looked up under "MainMenu/BalanceChanges/" plus its enum name. changes must
    /// not be null, and an empty list gives an empty string.
    /// </summary>
    public static string DescribeChanges(List<BalanceChangeType> changes)
    {
        return string.Join(", ", changes.Select(x => ScriptLocalization.Get("MainMenu/BalanceChanges/" + x)));
    }
}
