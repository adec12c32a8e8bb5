/*
 * Configures a broadcast channel. On top of the shared channel settings it fixes Type to Broadcast
 * and adds a related-product list and a polling frequency.
 */
using System;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;


namespace Intuit.Spc.Oip.Messaging.Client.Core
{
  public class BroadcastChannelConfigImpl : ChannelConfigImpl, IBroadcastChannelConfig
  {
    public BroadcastChannelConfigImpl()
    {
      // The product list starts empty rather than null, so callers can add to it straight away.
      RelatedProductList = SpcfFactory.Instance.CreateArrayList<IProduct>();
    }

    public override ChannelTypeEnum Type
    {
      get { return ChannelTypeEnum.Broadcast; }
    }

    public virtual SpcfList<IProduct> RelatedProductList { get; set; }
    public virtual Int64 PollingFrequency { get; set; }
  }
}
