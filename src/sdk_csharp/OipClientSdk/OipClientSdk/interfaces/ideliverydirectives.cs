/*
 * Declares the settable delivery instructions that go with a sendable message: target channel,
 * start and expiry times, priority and message stage.
 */
using System;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;
using Intuit.Spc.Foundations.Portability.Util;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IDeliveryDirectives
    {
        String Channel
        {
            get; set;
        }
        SpcfCalendar StartDate
        {
            get; set;
        }

        SpcfCalendar ExpireDate
        {
            get; set;
        }

        PriorityEnum Priority
        {
            get; set;
        }
        int MessageStage
        {
            set; get;
        }
    }
}
