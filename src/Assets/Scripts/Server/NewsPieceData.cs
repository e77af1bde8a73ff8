// News from the server: a news piece (message per language, url, time) and balance news with its change series.
using System.Collections.Generic;
using System.Linq;
using I2.Loc;

/// <summary>
/// Messages maps a language name, as LocalizationManager uses it, to the text in that language.
/// </summary>
public class NewsPieceData
{
    public string MessageId { get; set; }
    public string Url { get; set; }
    public NewsMessageType MessageType { get; set; }
    public long Timestamp { get; set; }
    public Dictionary<string, string> Messages { get; set; }

    /// <summary>
    /// Picks the current language first, then English, and then the first stored value. It returns
    /// an empty string when there are no messages.
    /// </summary>
    public string GetLocalizedMessage()
    {
        if (Messages == null || Messages.Count == 0)
        {
            return string.Empty;
        }
        string message;
        if (LocalizationManager.CurrentLanguage != null && Messages.TryGetValue(LocalizationManager.CurrentLanguage, out message))
        {
            return message;
        }
        if (Messages.TryGetValue("English", out message))
        {
            return message;
        }
        // Which value counts as first follows the dictionary's enumeration order, which is not a
        // defined order.
        return Messages.Values.First();
    }

    /// <summary>
    /// Virtual so that subclasses can report a fixed type whatever the MessageType property holds.
    /// </summary>
    public virtual NewsMessageType GetMessageType()
    {
        return MessageType;
    }
}

public class BalanceNewsData : NewsPieceData
{
    public List<BalanceChangeSeriesData> balanceChangeSeries { get; set; }

    /// <summary>
    /// Always reports balanceChanges, even if MessageType was set to something else.
    /// </summary>
    public override NewsMessageType GetMessageType()
    {
        return NewsMessageType.balanceChanges;
    }
}

public class BalanceChangeSeriesData
{
    public List<BalanceChangeItemData> balanceChanges { get; set; } = new List<BalanceChangeItemData>();
}

public class BalanceChangeItemData
{
    public string ChangedCardId { get; set; }
    public List<BalanceChangeType> statsChanged { get; set; } = new List<BalanceChangeType>();
}

/// <summary>
/// A ready-to-show item. lastSeries marks the final series of a balance news piece.
/// </summary>
public class BalanceNewsDataDisplay
{
    public string message;
    public BalanceChangeSeriesData balanceChangeSeries;
    public bool lastSeries;

    public BalanceNewsDataDisplay(string message, BalanceChangeSeriesData balanceChangeSeries, bool lastSeries)
    {
        this.message = message;
        this.balanceChangeSeries = balanceChangeSeries;
        this.lastSeries = lastSeries;
    }
}
