// The game's menu art object (ScriptableObject): per-army backgrounds, button sprites, font materials, prints and menu music.
using System;
using UnityEngine;

/// <summary>
/// Holds the menu art for each army, plus the shared font material for disabled text and the main
/// menu sound.
/// </summary>
public class MenuSprites : ScriptableObject
{
    /// <summary>
    /// Each entry holds one army's backgrounds, button states, font material and music. The army
    /// field is how GetArt finds it.
    /// </summary>
    [Serializable]
    public class ArmyMenuArt
    {
        public CardArmy army;
        public Sprite bgSprite;
        public Sprite buttonSprite;
        public Sprite buttonPressedSprite;
        public Sprite buttonFlashSprite;
        public Sprite armyPrint;
        public Material fontMaterial;
        public AudioClip bgAudio;
    }

    public ArmyMenuArt[] armyArt = new ArmyMenuArt[0];
    public Material disabledFontMaterial;
    public AudioClip mainMenuSoundFx;

    /// <summary>
    /// Looks for an entry matching the army first, then for the Neutral entry, and finally returns
    /// element 0. For example, asking for Orcs with only Neutral and Elves entries gives the
    /// Neutral art. It returns null only when the array is null or empty.
    /// </summary>
    private ArmyMenuArt GetArt(CardArmy army)
    {
        if (armyArt == null || armyArt.Length == 0)
        {
            return null;
        }
        for (int i = 0; i < armyArt.Length; i++)
        {
            if (armyArt[i] != null && armyArt[i].army == army)
            {
                return armyArt[i];
            }
        }
        for (int i = 0; i < armyArt.Length; i++)
        {
            if (armyArt[i] != null && armyArt[i].army == CardArmy.Neutral)
            {
                return armyArt[i];
            }
        }
        return armyArt[0];
    }

    /// <summary>
    /// Each getter returns null when GetArt finds no art, so callers must handle a missing sprite,
    /// material or clip.
    /// </summary>
    public Sprite GetBgSprite(CardArmy army)
    {
        ArmyMenuArt art = GetArt(army);
        return art != null ? art.bgSprite : null;
    }

    public Sprite GetButtonSprite(CardArmy army)
    {
        ArmyMenuArt art = GetArt(army);
        return art != null ? art.buttonSprite : null;
    }

    public Sprite GetButtonPressedSprite(CardArmy army)
    {
        ArmyMenuArt art = GetArt(army);
        return art != null ? art.buttonPressedSprite : null;
    }

    public Sprite GetButtonFlashSprite(CardArmy army)
    {
        ArmyMenuArt art = GetArt(army);
        return art != null ? art.buttonFlashSprite : null;
    }

    public Sprite GetArmyPrint(CardArmy army)
    {
        ArmyMenuArt art = GetArt(army);
        return art != null ? art.armyPrint : null;
    }

    public Material GetFontMaterial(CardArmy army)
    {
        ArmyMenuArt art = GetArt(army);
        return art != null ? art.fontMaterial : null;
    }

    public AudioClip GetBgAudio(CardArmy army)
    {
        ArmyMenuArt art = GetArt(army);
        return art != null ? art.bgAudio : null;
    }
}
