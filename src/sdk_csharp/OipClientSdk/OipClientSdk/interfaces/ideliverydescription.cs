/*
 * Declares the read-only delivery details of a received message: domain, channel, priority, and
 * calendar times for start, expiry, client receipt and customer receipt.
 */
using System;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;
using Intuit.Spc.Foundations.Portability.Util;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IDeliveryDescription
    {
        String Domain { get; }
        String ChannelName { get; }
        PriorityEnum Priority { get; }
        SpcfCalendar StartDate { get; }
        SpcfCalendar ExpireDate {  get; }
        SpcfCalendar ClientReceiveDate { get; }
        SpcfCalendar CustomerReceiveDate { get; }
    }
}
