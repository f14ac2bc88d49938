namespace Galvetix.Welnotra.App.Events
{
    /// <summary>
    /// Marker for the messages sent through EventManager; listeners tell them apart by type.
    /// </summary>
    public interface IEventData {}
}
