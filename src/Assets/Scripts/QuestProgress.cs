// Quest state: ActiveQuest (a quest the player has), ActiveQuestData (its saved form), QuestProgress (what the menus show).
using System;

public class ActiveQuest
{
    public BasicQuestScript questScript;
    public int initialRawValue;
    public int lastRawValueShown;
    public bool isUnique;
    public bool isNew;
}

[Serializable]
public class ActiveQuestData
{
    public string questID;
    public int initialValue;
    public int lastValueShown;
}

public class QuestProgress
{
    public BasicQuestScript questScript;
    public int currentValue;
    public int targetValue;
}
