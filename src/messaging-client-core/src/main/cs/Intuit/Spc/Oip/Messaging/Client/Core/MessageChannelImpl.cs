/*
 * Pairs a channel's name with its configuration, whose Type says whether the channel is broadcast
 * or routed.
 */
using Intuit.Spc.Oip.Messaging.Client.Externalapi;


namespace Intuit.Spc.Oip.Messaging.Client.Core
{
  public class MessageChannelImpl : IMessageChannel
  {
    public MessageChannelImpl()
    {
    }

    public virtual string ChannelName { get; set; }
    public virtual IChannelConfig ChannelConfig { get; set; }
  }
}
