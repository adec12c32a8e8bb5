/*
 * Declares the combined result of a multi-channel retrieval: a response for each channel by name,
 * the full message list, the message count and the channel names.
 */
using Intuit.Spc.Foundations.Portability.Collections;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IGetMessagesResponse
	{
        IChannelMessagesResponse GetMessagesForChannel(string channelName);
        SpcfList<IReceivedMessage> MessagesByPriority { get;  }
        int MessageCount { get;  }
        SpcfList<string> Channels { get;  }
        IReceivedMessage FirstMessage { get;  }
    }
}
