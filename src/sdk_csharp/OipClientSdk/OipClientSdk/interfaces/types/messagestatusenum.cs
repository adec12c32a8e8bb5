/*
 * Declares the message statuses. NoValue is 0, so an unassigned field of this type reads NoValue.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Types
{
    public enum MessageStatusEnum
    {
        NoValue,
        Active,
        Scheduled,
        Suspended,
        Processing,
        Expired,
        Rejected,
        NotFound
    }
}
