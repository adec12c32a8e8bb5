/*
 * Declares the states of a single download file, including an Error state that the job states
 * lack.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer
{
    public enum DownloadFileStateEnum
    {
        Unqueued,
        Active,
        Transferring,
        Suspended,
        Cancelled,
        Complete,
        Error
    }
}
