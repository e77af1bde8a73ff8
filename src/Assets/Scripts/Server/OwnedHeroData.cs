// OwnedHeroData: the saved form of an OwnedHero in the local save file.
using System;

[Serializable]
public class OwnedHeroData
{
    public string cardID;
    public int expPoints;
    public ChosenSkill chosenHeroPower;
    public ChosenSkill chosenHeroTrait;
    public ChosenSkill chosenDefenseBonus;
    public ChosenSkill chosenMercBonus;
    public string currentDeckId;
}
