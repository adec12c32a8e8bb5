/*
 * Declares the retrieval callbacks: the start of each channel, the received count for each
 * channel, and the final IGetMessagesResponse.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener
{
    public interface IGetMessagesListener: IApiCallListener
    {
        void NotifyMessagesReceived(string channelName, int count);
        void NotifyGettingMessagesForChannel(string channelName);

        void NotifyComplete(IGetMessagesResponse result);
    }
}
