/*
 * Static event hub: Dispatch passes each event to every EventSent handler, and does nothing while
 * none is subscribed.
 */
using System;

namespace Galvetix.Welnotra.App.Events
{
    public static class EventManager
	{
		public static event Action<IEventData> EventSent;

		public static void Dispatch(IEventData eventData)
		{
			EventSent?.Invoke(eventData);
		}
	}
}
