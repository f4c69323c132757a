// Stand-in for the maker's Axis.MediaStreaming library: ApplicationDataConfiguration, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    public class ApplicationDataConfiguration
    {
        public ApplicationDataConfiguration(ApplicationDataFormat applicationDataFormat, string subscriptionFilters)
        {
            ApplicationDataFormat = applicationDataFormat;
            SubscriptionFilters = subscriptionFilters;
        }

        public ApplicationDataFormat ApplicationDataFormat { get; }

        public string SubscriptionFilters { get; }
    }
}
