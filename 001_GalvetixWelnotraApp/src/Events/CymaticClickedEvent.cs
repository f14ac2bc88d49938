/*
 * Event carrying a clicked CymaticId. With the constructor private, it is raised only through
 * Dispatch, which wraps the id and sends it to EventManager.
 */
using Galvetix.Welnotra.Domain.Repository.Models.Ids;

namespace Galvetix.Welnotra.App.Events
{
    public class CymaticClickedEvent : IEventData
    {
        public CymaticId CymaticId { get; }

        private CymaticClickedEvent(CymaticId cymaticId)
        {
            CymaticId = cymaticId;
        }

        public static void Dispatch(CymaticId cymaticId)
        {
            EventManager.Dispatch(new CymaticClickedEvent(cymaticId));
        }
    }
}
