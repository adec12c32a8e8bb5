/*
 * Declares the callbacks for a download job, each keyed by job id: job errors and per-file errors
 * with code and description, job state changes from previous to current, and a local file rename
 * on finalization.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer
{
    public interface IDownloadListener
    {
        void NotifyJobError(string jobID, int errorCode, string errorDescription);
        void NotifyFileError(string jobID, string localFileName, string remoteFileName,
            int errorCode,
            string errorDescription);
        void NotifyJobStatusChange(string jobID, DownloadJobStateEnum previousState, DownloadJobStateEnum currentState);
        void NotifyFileRenameOnFinalization(string jobID, string previousLocalName, string currentLocalName);
    }

}
