/*
 * Declares a received message: the base message plus its read-only delivery description.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IReceivedMessage : IMessage
	{
        IDeliveryDescription DeliveryDescription { get;  }
    }
}
