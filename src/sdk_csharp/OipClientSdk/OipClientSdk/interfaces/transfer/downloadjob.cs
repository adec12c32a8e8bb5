/*
 * Declares the states of a download job: the same as the file states, minus Error.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer
{
    public enum DownloadJobStateEnum
    {
        Unqueued,
        Active,
        Transferring,
        Suspended,
        Cancelled,
        Complete
    }
}
