// Base of a card's scripted ability (the custom lists of RawCardScript), and the map tile asset a card may name.
using UnityEngine;

public class CustomAbilityLogic : ScriptableObject
{
    public virtual bool CanPlayAbility(BattleManager manager, AbilityData abilityData)
    {
        return true;
    }

    public virtual void PlayAbility(BattleManager manager, AbilityData abilityData)
    {
    }
}

public class MapTile : ScriptableObject
{
    public Sprite sprite;
}
