/*
 * Declares a container that pairs each sendable message with its delivery directives, for sending
 * or updating several messages in one call.
 */
using Intuit.Spc.Foundations.Portability.Collections;
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
	public interface IBundle
	{
        void Add(ISendableMessage message, IDeliveryDirectives directives);
        IDeliveryDirectives GetDirectivesForMessage(ISendableMessage message);
        SpcfCollection<ISendableMessage> MessageList { get; }
        int Size { get; }
	}
}
