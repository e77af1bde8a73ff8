using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The parts of the "GameMenu" scene that a Unity scene holds as lists of objects (the map's event slots, the stage
// tracker's slots, the skill slots, the mine slots, the tournament reward elements). The GameMenu builder calls it
// once its own objects are made: it fills the menu's references, then adds the listed objects and fills theirs.
public static class EventsScenery
{
    public static void Build(GameObject menu)
    {
        Engine.FillSerializedReferences(menu);
        var manager = menu.GetComponent<GameMenuManager>();

        var events = manager.eventsPopup;
        var slots = new List<EventButtonSlot>();
        foreach (EventLocation location in System.Enum.GetValues(typeof(EventLocation)))
        {
            var slot = Child<EventButtonSlot>(events.gameObject, "slot" + location);
            slot.mapLocation = location;
            slots.Add(slot);
        }
        events.eventButtonSlots = slots.ToArray();
        events.stageTracker.stageSlots = Many<StageTrackerSlot>(events.stageTracker.gameObject, "stage", 5);

        var skills = manager.heroSkillsManager.skillsManager;
        skills.heroPowers = Many<SkillSlot>(skills.gameObject, "heroPower", 3).ToArray();
        skills.heroTrait = Many<SkillSlot>(skills.gameObject, "heroTrait", 3).ToArray();
        skills.defenseBonus = Many<SkillSlot>(skills.gameObject, "defenseBonus", 3).ToArray();
        skills.mercenaryBonus = Many<SkillSlot>(skills.gameObject, "mercenaryBonus", 3).ToArray();

        var mines = manager.mineManager;
        mines.mineSlots = new MineSlot[3];
        for (int i = 0; i < mines.mineSlots.Length; i++)
        {
            var go = new GameObject("mine" + i);
            go.transform.SetParent(mines.transform, false);
            var toggle = go.AddComponent<Toggle>();
            toggle.group = mines.toggleGroup;
            toggle.onValueChanged.AddListener(mines.OnMineSlotSelected);
            mines.mineSlots[i] = go.AddComponent<MineSlot>();
            mines.mineSlots[i].toggle = toggle;
            Engine.FillSerializedReferences(go);
        }

        typeof(TournamentResultPopup).GetField("rewards", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(manager.tournamentResultPopup, Many<TournamentRewardElement>(manager.tournamentResultPopup.gameObject, "reward", 3));
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        var c = go.AddComponent<T>();
        Engine.FillSerializedReferences(go);
        return c;
    }

    static List<T> Many<T>(GameObject parent, string name, int count) where T : Component
    {
        var list = new List<T>();
        for (int i = 0; i < count; i++)
            list.Add(Child<T>(parent, name + i));
        return list;
    }
}
