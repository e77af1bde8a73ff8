/*
 * Stores a preset deck as a Unity asset: its name and id, a hero with three chosen skills, an AI
 * level, battle audio, a card list and two card collections.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrebuiltDeck : ScriptableObject {
    public CardsCollection fullCollection;
    public CardsCollection heroCollection;
    public string deckName;
    public string deckId;
    public SoundAsset specialBattleAudio;
    public RawCardScript deckHero;
    public ChosenSkill chosenHeroPower;
    public ChosenSkill chosenHeroTrait;
    public ChosenSkill chosenDefenseBonus;
    public int aiLevel;
    public List<RawCardScript> cardLibrary;
}
