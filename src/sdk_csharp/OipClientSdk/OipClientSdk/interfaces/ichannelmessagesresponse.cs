/*
 * Declares the result of retrieving from one channel: its name, the received messages and their
 * count, and an exception holding any retrieval error.
 */
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;
using Intuit.Spc.Foundations.Portability.Collections;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IChannelMessagesResponse
	{
        bool MayHaveUnretrievedMessages();
        string ChannelName { get; }
        int ReceivedCount { get; }
        SpcfList<IReceivedMessage> ReceivedMessages { get; } 
        OipClientException Exception { get;  }  // container for errors that occured during the get message
    }
}
