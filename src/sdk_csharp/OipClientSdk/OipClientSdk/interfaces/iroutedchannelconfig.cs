/*
 * Declares the settings of a routed channel: a destination list managed through AddDestination and
 * ResetDestinations, plus a notification flag.
 */
using Intuit.Spc.Foundations.Portability.Collections;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IRoutedChannelConfig : IChannelConfig
    {
        void AddDestination(string destinationName);
        void ResetDestinations();
        SpcfList<object> Destinations { get; }
        bool NotificationEnabled { get; set; }
    }
}
