/*
 * Declares the top-level client handle. It is initialized from a configuration and then exposes
 * the customer and broker ids, the ordinary and privileged message brokers, the transfer broker
 * and the configuration. It is deinitialized with an optional timeout.
 */
using System;
using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IOipBroker
	{
        void Initialize(ISpcfConfiguration configuration);
        bool IsInitialized();
        void DeInitialize();
        void DeInitialize(int timeoutMillis);

        String CustomerId { get; }
        String BrokerId { get; }
        IMessageBroker MessageBroker { get; }
        IPrivMessageBroker PrivMessageBroker { get; }
        ITransferBroker TransferBroker { get; }
        ISpcfImmutableConfiguration Configuration { get; }

    }
}
