/*
 * Configures a routed channel: Type is fixed to Routed, and destination names are kept in a list
 * that AddDestination appends to and ResetDestinations empties.
 */
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;


namespace Intuit.Spc.Oip.Messaging.Client.Core
{
  /// <summary>
  /// A channel whose messages are routed to the named delivery destinations.
  /// </summary>
  public class RoutedChannelConfigImpl : ChannelConfigImpl, IRoutedChannelConfig
  {
    protected SpcfList<object> mDestinations = SpcfFactory.Instance.CreateArrayList<object>();

    public RoutedChannelConfigImpl()
    {
    }

    public override ChannelTypeEnum Type
    {
      get { return ChannelTypeEnum.Routed; }
    }

    public virtual void AddDestination(string destinationName)
    {
      // Duplicates are not checked, so a name added twice is listed twice.
      mDestinations.Add(destinationName);
    }

    public virtual void ResetDestinations()
    {
      mDestinations.Clear();
    }

    public virtual SpcfList<object> Destinations
    {
      // The live list is returned, so changes made through it change the config.
      get { return mDestinations; }
    }

    public virtual bool NotificationEnabled { get; set; }
  }
}
