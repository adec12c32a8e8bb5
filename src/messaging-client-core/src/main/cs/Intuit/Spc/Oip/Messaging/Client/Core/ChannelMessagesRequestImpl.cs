using Intuit.Spc.Oip.Messaging.Client.Externalapi;


namespace Intuit.Spc.Oip.Messaging.Client.Core
{
  /// <summary>
  /// Asks for one channel's messages; its Context, where set, carries that channel's request keys.
  /// </summary>
  public class ChannelMessagesRequestImpl : IChannelMessagesRequest
  {
    public ChannelMessagesRequestImpl()
    {
    }

    public virtual string ChannelName { get; set; }
    public virtual IChannelRequestContext Context { get; set; }
  }
}
