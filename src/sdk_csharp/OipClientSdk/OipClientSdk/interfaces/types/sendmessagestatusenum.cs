/*
 * Declares the four send statuses. Unknown is 0, so an unassigned field of this type reads
 * Unknown.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Types
{
    public enum SendMessageStatusEnum
    {
        Unknown,
        New,
        Queued,
        Sent
    }
}
