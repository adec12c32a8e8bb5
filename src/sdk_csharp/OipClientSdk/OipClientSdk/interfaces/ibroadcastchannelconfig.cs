/*
 * Declares the settings of a broadcast channel: the common channel settings plus a related product
 * list and a polling frequency.
 */
using System;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Foundations.Portability.Collections;
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IBroadcastChannelConfig : IChannelConfig
    {
        SpcfList<IProduct> RelatedProductList
        {
            get; set;
        }
        Int64 PollingFrequency
        {
            get; set;
        }
    }
}
