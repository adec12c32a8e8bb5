/*
 * Declares the five response types; IMessageResponse has test helpers for all of them except
 * Error.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Types
{
    public enum MessageResponseEnum
    {
        Ack,
        Nak,
        Expire,
        Error,
        Pending
    }
}
