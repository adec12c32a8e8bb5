/*
 * Declares the four priority levels used by new jobs, queued jobs and AdjustJobPriority.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer
{
    public enum DownloadPriorityEnum
    {
        Foreground,
        High,
        Medium,
        Low
    }
}
