/*
 * Declares a job after ITransferBroker.AddJob has queued it. The settings written on
 * INewDownloadJob come back here as read-only properties, alongside the id, state, creation and
 * completion times and file list. It also offers completion and error checks and listener
 * registration.
 */
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Util;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer
{
    public interface IQueuedDownloadJob
    {
        bool IsCompleted();
        bool HasErrors();

        void AddCallbackListener(IDownloadListener callback);

        DownloadJobStateEnum Status
        {
            get;
        }

        string DisplayName
        {
            get;
        }

        DownloadPriorityEnum Priority
        {
            get;
        }

        string ID
        {
            get;
        }

        SpcfCalendar CreationTime
        {
            get;
        }

        SpcfCalendar CompletionTime
        {
            get;
        }

        SpcfList<object> Files
        {
            get;
        }

        DownloadProxy Proxy
        {
            get;
        }
    }
}
