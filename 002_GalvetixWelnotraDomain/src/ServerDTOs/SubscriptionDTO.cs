/*
 * Holds a server's subscription reply as get-only values; having no setters, Newtonsoft.Json fills
 * them by calling the marked constructor, matching each JSON property to the parameter of the same
 * name.
 */
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.ServerDTOs
{
    public class SubscriptionDTO
    {
        public string subscriptionStatus { get; }
        /// <summary>
        /// Nullable, so a null or absent end value stays null rather than becoming 0.
        /// </summary>
        public int? subscriptionEnd { get; }
        public string trialStatus { get; }

        [JsonConstructor]
        public SubscriptionDTO(
            string subscriptionStatus, 
            int? subscriptionEnd,
            string trialStatus
            )
        {
            this.subscriptionStatus = subscriptionStatus;
            this.subscriptionEnd = subscriptionEnd;
            this.trialStatus = trialStatus;
        }

        public override string ToString()
        {
            // A null subscriptionEnd formats as empty text.
            return string.Format("subscriptionStatus: {0} subscriptionEnd: {1} trialStatus: {2}", subscriptionStatus, subscriptionEnd, trialStatus);
        }
    }
}
