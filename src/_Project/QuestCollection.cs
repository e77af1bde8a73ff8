/*
 * A Unity asset holding a list of quest scripts.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestCollection : ScriptableObject
{
    public List<BasicQuestScript> questCollection;
}
