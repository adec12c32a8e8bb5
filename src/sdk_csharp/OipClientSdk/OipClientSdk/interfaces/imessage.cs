/*
 * Declares the base shared by sendable and received messages: an identifier and a payload.
 */
using System;
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IMessage
    {
        String MessageId { get; }
        IPayload Payload { get; }
    }
}
