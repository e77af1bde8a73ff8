/*
 * A serializable asset holding the list of mine definitions, each with an id, name, reward and
 * time.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MineCollection : ScriptableObject
{
    [SerializeField]
    public List<MineData> mines = new List<MineData>();

    [Serializable]
    public class MineData
    {
        public string uniqueId;
        public string name;
        public int reward;
        public int time;
    }
}
