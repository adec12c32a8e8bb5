/*
 * Declares one per-channel entry of a retrieval request: channel name and request context.
 */
using System;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IChannelMessagesRequest
	{
        String ChannelName { get; set; }
        IChannelRequestContext Context { get; set; }
    }
}
