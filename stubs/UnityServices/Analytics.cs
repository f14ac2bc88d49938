// Stands in for Unity Analytics (Unity.Services.Analytics): custom events are recorded in a list, not sent.
using System.Collections.Generic;
using System.Linq;

namespace Unity.Services.Analytics
{
    public interface IAnalyticsService
    {
        void CustomData(string eventName, IDictionary<string, object> eventParams);
    }

    public class AnalyticsEvent
    {
        public AnalyticsEvent(string name, IDictionary<string, object> parameters)
        {
            Name = name;
            Parameters = parameters == null
                ? new Dictionary<string, object>()
                : new Dictionary<string, object>(parameters);
        }

        public string Name { get; }
        public IReadOnlyDictionary<string, object> Parameters { get; }
    }

    public class AnalyticsService : IAnalyticsService
    {
        private readonly List<AnalyticsEvent> _events = new List<AnalyticsEvent>();

        public static IAnalyticsService Instance { get; } = new AnalyticsService();

        /// <summary>The events recorded so far, oldest first.</summary>
        public static IReadOnlyList<AnalyticsEvent> Recorded
        {
            get
            {
                var service = (AnalyticsService) Instance;
                lock (service._events) return service._events.ToList();
            }
        }

        public static void ClearRecorded()
        {
            var service = (AnalyticsService) Instance;
            lock (service._events) service._events.Clear();
        }

        public void CustomData(string eventName, IDictionary<string, object> eventParams)
        {
            lock (_events) _events.Add(new AnalyticsEvent(eventName, eventParams));
        }
    }
}
