/*
 * Declares the message priorities. Default is 0, so an unassigned PriorityEnum field holds
 * Default.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Types
{
    public enum PriorityEnum
    {
        Default,
        Lowest,
        Low,
        Medium,
        High,
        Critical
    }
}
