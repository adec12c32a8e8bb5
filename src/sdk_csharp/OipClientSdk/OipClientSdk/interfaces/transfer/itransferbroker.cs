/*
 * Declares the management of download jobs. AddJob turns a new job into a queued one. The other
 * methods act on a job by string id: they find, suspend, resume, cancel or finalize it, and adjust
 * its timeout or priority. It also cancels all jobs, lists them and reports whether the download
 * service is used.
 */
using Intuit.Spc.Foundations.Portability.Collections;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer
{
    public interface ITransferBroker
    {
        IQueuedDownloadJob AddJob(INewDownloadJob job);
        void SuspendJob(string jobID);
        void CancelJob(string jobID);
        void ResumeJob(string jobID);
        void FinalizeJob(string jobID);
        void CancelAllJobs();
        IQueuedDownloadJob GetJobByID(string jobID);
        void AdjustJobNoProgressTimeout(string jobId, int newTimeout);
        void AdjustJobPriority(string jobID, DownloadPriorityEnum priority);
        void PromoteJobPriority(string jobID);
        void DemoteJobPriority(string jobID);
        bool UsingDownloadService();
        SpcfList<object> Jobs { get; }
    }
}
