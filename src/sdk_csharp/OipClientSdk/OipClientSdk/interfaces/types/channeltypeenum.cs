/*
 * Declares the two channel kinds, matching the broadcast and routed config interfaces.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Types
{
    public enum ChannelTypeEnum
    {
        Broadcast,
        Routed
    }
}
