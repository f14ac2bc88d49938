/*
 * Dataless event: Dispatch sends one shared default instance through EventManager, so no new value
 * is built per call.
 */
namespace Galvetix.Welnotra.App.Events
{
    public struct BlankCymaticClickedEvent : IEventData
    {
        private static readonly BlankCymaticClickedEvent _instance;

        public static void Dispatch()
        {
            EventManager.Dispatch(_instance);
        }
    }
}
