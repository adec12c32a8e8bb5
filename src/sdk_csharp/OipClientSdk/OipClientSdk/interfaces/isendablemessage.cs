/*
 * Declares a sendable message: a payload setter, read-only delivery directives, and a suspended
 * flag written through Suspended and read through IsSuspended.
 */
using System;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
	public interface ISendableMessage : IMessage
	{
        void SetPayload(IPayload payload, String setNullJ2C);
        IDeliveryDirectives DeliveryDirectives
        {
            get;
        }

        bool IsSuspended();
        bool Suspended
        {
            set;
        }

    }
}
