// One action the AI (or the tutorial check) can take this turn, with its mana cost and score.
public class AvailableAction
{
    public PlayerActions actionType;
    public CardScript actingCard;
    public CardScript targetCard;
    public int manaCost;
    public float actionScore;

    public AvailableAction(PlayerActions actionType, CardScript actingCard, CardScript targetCard, int manaCost)
    {
        this.actionType = actionType;
        this.actingCard = actingCard;
        this.targetCard = targetCard;
        this.manaCost = manaCost;
    }
}
