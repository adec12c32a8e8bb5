/*
 * Holds the defaults every channel config carries as plain settable properties; a subclass
 * supplies only Type, as the broadcast and routed configs do.
 */
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;


namespace Intuit.Spc.Oip.Messaging.Client.Core
{
  /// <summary>
  /// The settings that broadcast and routed channels share.
  /// </summary>
  public abstract class ChannelConfigImpl : IChannelConfig
  {
    public abstract ChannelTypeEnum Type { get; }
    public virtual int DefaultTimeToLive { get; set; }
    public virtual PriorityEnum DefaultPriority { get; set; }
    public virtual string ChannelDescription { get; set; }
    public virtual int DefaultStage { get; set; }
  }
}
