namespace Norreren.PELTERIA.Shared.Publisher
{
    /// <summary>
    /// A receiver of the events published on an EventChannel.
    /// </summary>
    public interface ISubscriber
    {
        void InitializeSubscriber(EventChannel eventChannel);
        void EventRaise(PublisherEvent newEvent);
        EventChannel EventChannel { get; }
        string Token { get; }
    }
}
