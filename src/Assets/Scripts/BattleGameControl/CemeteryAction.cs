// One action as the cemetery lists it: the acting card, up to two targets, their owners and damage.
public class CemeteryAction
{
    public CemeteryActionType actionType;
    public RawCardScript actingCard;
    public bool actingCardIsPlayer;
    public int actingCardDamage;
    public RawCardScript targetCard1;
    public bool targetCard1IsPlayer;
    public int targetCard1CardDamage;
    public RawCardScript targetCard2;
    public bool targetCard2IsPlayer;
    public int targetCard2CardDamage;
}
