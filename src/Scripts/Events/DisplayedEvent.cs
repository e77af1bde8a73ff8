public class DisplayedEvent
{
    public PlayerTimedEventData eventPlayerData;
    public TimedEventMainData eventMainData;
}
