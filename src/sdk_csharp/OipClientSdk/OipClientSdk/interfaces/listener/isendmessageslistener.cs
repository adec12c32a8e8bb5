/*
 * Declares the send callbacks: the start of each channel and the sent count for each channel. The
 * response list is delivered either on completion or when a cancel request is ignored.
 */
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Foundations.Portability.Collections;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener
{
    public interface ISendMessagesListener : IApiCallListener
    {
        void NotifyMessagesSent(string channelName, int count);
        void NotifySendingMessagesForChannel(string channelName);

        void NotifyComplete(SpcfList<IMessageResponse> result);
        void NotifyCancelIgnored(SpcfList<IMessageResponse> result);
    }
}
