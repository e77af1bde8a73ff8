/// <summary>
/// Pairs one player's progress record with an event's shared data; SupportMethods decides whether
/// the pair is active.
/// </summary>
public class DisplayedEvent
{
    public PlayerTimedEventData eventPlayerData;
    public TimedEventMainData eventMainData;
    public bool IsDisplayedEventActive() { return SupportMethods.IsDisplayedEventActive(this); }
}
