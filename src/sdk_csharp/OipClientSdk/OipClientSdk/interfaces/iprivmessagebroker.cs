/*
 * Declares privileged operations on top of the ordinary message broker. They create, read, update,
 * clear and delete channels and switch channel state. They also find, suspend, delete and re-stage
 * single messages, update bundled messages and manage delivery destinations. Every method declared
 * here takes a client context as its first argument.
 */
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;
using Intuit.Spc.Foundations.Portability.Collections;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IPrivMessageBroker : IMessageBroker
    {
        void CreateChannel(IClientContext ctxt, IMessageChannel channel);
        IMessageChannel GetChannel(IClientContext ctxt, string channelName);
        void UpdateChannel(IClientContext ctxt, IMessageChannel channel);
        void ClearChannel(IClientContext ctxt, string channelName);
        /// <summary>
        /// This overload limits the clear to messages with the given status and stage.
        /// </summary>
        void ClearChannel(IClientContext ctxt, string channelName, MessageStatusEnum status, int stage);
        void DeleteChannel(IClientContext ctxt, string channelName);
        ChannelStateEnum GetChannelState(IClientContext ctxt, string channelName);
        void SetChannelState(IClientContext ctxt, string channelName, ChannelStateEnum newState);

        /// <summary>
        /// Returns a sendable message, so the result also exposes its delivery directives.
        /// </summary>
        ISendableMessage FindMessageById(IClientContext ctxt, string messageId);

        void SetMessageSuspended(IClientContext ctxt, string messageId,
            bool suspended);
        bool IsMessageSuspended(IClientContext ctxt, string messageId);
        MessageStatusEnum GetMessageStatus(IClientContext ctxt,
            string messageId);
        void DeleteMessage(IClientContext ctxt, string messageId);
        /// <summary>
        /// Moves the listed message ids to newStage.
        /// </summary>
        void TransitionMessagesStage(IClientContext ctxt, SpcfList<string> messageIds, int newStage);

        /// <summary>
        /// Returns a response list for the bundle, as SendReceiveMessages does.
        /// </summary>
        SpcfList<IMessageResponse> UpdateMessages(IClientContext ctxt, IBundle messageBundle);
        void UpdateDestination(IClientContext ctxt, IDeliveryDestination deliveryDestination);
        IDeliveryDestination GetDestination(IClientContext ctxt, string destinationName);
    }
}
