// A deck's card list in the form sent to the server for validation.
public class DeckData<T>
{
    public T Cards { get; set; }

    public DeckData(T cards)
    {
        Cards = cards;
    }
}
