/*
 * Declares the client operations for exchanging messages. They send single messages or bundles,
 * either synchronously or through a listener, and retrieve messages by channel. They also
 * acknowledge two-phase delivery, clear message history, check connectivity and load server info.
 * The IGetMessagesResponse returned by GetMessages can be passed back to
 * AcknowledgeTwoPhaseDelivery or ClearMessageHistory.
 */
using System;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener;
using Intuit.Spc.Foundations.Portability.Collections;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IMessageBroker
    {
        /// <summary>
        /// Returns one response for the given message sent with the given directives; the bundle
        /// form returns a list.
        /// </summary>
        IMessageResponse SendReceiveMessage(IClientContext ctxt, ISendableMessage msg, IDeliveryDirectives directives);
        SpcfList<IMessageResponse> SendReceiveMessages(IClientContext ctxt, IBundle bundle);

        void SendMessagesAsync(ISendMessagesListener cback, IClientContext ctxt, IBundle messageBundle);

        /// <summary>
        /// The two overloads acknowledge either one message, given by channel and id, or every
        /// message in a retrieval result.
        /// </summary>
        SpcfList<string> AcknowledgeTwoPhaseDelivery(String channel, String messageId);
        SpcfList<string> AcknowledgeTwoPhaseDelivery(IGetMessagesResponse gmResponse);

        /// <summary>
        /// Only this overload and the async form take an explicit limit and twoPhaseDelivery flag;
        /// the shorter overloads take a request list or a single channel name.
        /// </summary>
        IGetMessagesResponse GetMessages(IClientContext ctxt, SpcfList<IChannelMessagesRequest> channelRequests, int limit, bool twoPhaseDelivery);
        IGetMessagesResponse GetMessages(IClientContext ctxt, SpcfList<IChannelMessagesRequest> channelRequests);
        IGetMessagesResponse GetMessages(IClientContext ctxt, string channelName);

        /// <summary>
        /// Reports progress and the final result through the given listener instead of returning
        /// them.
        /// </summary>
        void GetMessagesAsync(IGetMessagesListener cback, IClientContext ctxt, SpcfList<IChannelMessagesRequest> channelRequests,
            int limit,
            bool twoPhaseDelivery);
        int ClearMessageHistoryForChannel(string channelName);
        int ClearMessageHistoryForMessage(string channelName, string messageId);
        int ClearMessageHistoryForMessages(string channelName, SpcfList<object> messageIds);
        int ClearMessageHistory(IGetMessagesResponse response);
        int ClearMessageHistory();
        /// <summary>
        /// The CanConnect forms return a flag, while the Assert forms return nothing; each has an
        /// overload that takes a timeout in milliseconds.
        /// </summary>
        bool CanConnect();
        bool CanConnect(int timeoutMillis);
        void AssertCanConnect();
        void AssertCanConnect(int timeoutMillis);
        bool IsNetworkAvailable();
        void AssertNetworkAvailable();
        bool IsPrivilegedSupported();
        SpcfMap<string, string> LoadServerInfo();
    }
}
