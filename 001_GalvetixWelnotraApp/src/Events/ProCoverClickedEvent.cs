/*
 * Dataless event: Dispatch sends one shared default instance to EventManager subscribers.
 */
namespace Galvetix.Welnotra.App.Events
{
    public struct ProCoverClickedEvent : IEventData
    {
        private static readonly ProCoverClickedEvent _instance;

        public static void Dispatch()
        {
            EventManager.Dispatch(_instance);
        }
    }
}
