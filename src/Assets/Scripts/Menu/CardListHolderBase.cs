// CardListHolderBase: what a card list item asks of the list that holds it (deck list or closed deck list).
public interface CardListHolderBase
{
    void ClickedListItem();
    bool DraggingListItem(CardListItemScript item);
    void DisplayCard(RawCardScript card, bool displayY, float yPos);
}
