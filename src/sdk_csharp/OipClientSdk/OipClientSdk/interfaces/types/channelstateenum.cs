/*
 * Declares the two states that SetChannelState can give a channel.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Types
{
    public enum ChannelStateEnum
    {
        Enabled,
        Disabled
    }
}
