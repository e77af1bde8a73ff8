// BasicQuestScript: the quest base that the Quest* classes override; its data comes from a "type" named JSON object.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Subclasses are read through QuestScriptJsonConverter too, since its CanConvert accepts any type
/// assignable to BasicQuestScript.
/// </summary>
[JsonConverter(typeof(QuestScriptJsonConverter))]
public class BasicQuestScript : ScriptableObject
{
    public string uniqueId;
    public int targetValue = 1;
    public int rewardAmount;

    public virtual bool CanBeStarted(PlayerDataManager playerData)
    {
        return true;
    }

    public virtual int GetCurrentRawValue(PlayerDataManager playerData)
    {
        return 0;
    }

    public string GetLocalizedQuestDesc()
    {
        string desc = I2.Loc.ScriptLocalization.Get("Quests/" + uniqueId);
        // A null or empty lookup falls back to the raw uniqueId; otherwise "{0}" becomes
        // targetValue, so a targetValue of 5 turns "Win {0} games" into "Win 5 games".
        return string.IsNullOrEmpty(desc) ? uniqueId : desc.Replace("{0}", targetValue.ToString());
    }
}

public class QuestScriptJsonConverter : JsonConverter
{
    public override bool CanWrite { get { return false; } }

    public override bool CanConvert(Type objectType)
    {
        return typeof(BasicQuestScript).IsAssignableFrom(objectType);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }
        JObject data = JObject.Load(reader);
        Type questType = objectType;
        // A missing or empty "type" keeps objectType. Otherwise the name is looked up only in
        // BasicQuestScript's assembly, so it must be namespace-qualified, and any name that does
        // not resolve to BasicQuestScript or a subtype throws.
        string typeName = (string)data["type"];
        if (!string.IsNullOrEmpty(typeName))
        {
            Type named = typeof(BasicQuestScript).Assembly.GetType(typeName);
            if (named == null || !typeof(BasicQuestScript).IsAssignableFrom(named))
            {
                throw new JsonSerializationException("Unknown quest type " + typeName);
            }
            questType = named;
        }
        // ScriptableObjects must come from CreateInstance. The fields are then filled through a
        // fresh reader over the JObject, because JObject.Load already consumed the original
        // reader.
        BasicQuestScript quest = (BasicQuestScript)ScriptableObject.CreateInstance(questType);
        serializer.Populate(data.CreateReader(), quest);
        return quest;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }
}
