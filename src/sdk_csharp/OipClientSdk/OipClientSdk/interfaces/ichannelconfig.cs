/*
 * Declares the settings shared by both channel kinds: a read-only channel type, plus a settable
 * default time to live, priority, description and stage.
 */
using System;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IChannelConfig
    {
        ChannelTypeEnum Type { get; }
        int DefaultTimeToLive
        {
            get; set;
        }

        PriorityEnum DefaultPriority
        {
            get; set;
        }

        String ChannelDescription
        {
            get; set;
        }
        int DefaultStage
        {
            set; get;
        }

    }
}
