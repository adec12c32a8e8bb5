/*
 * Declares a download job that is still being built, before ITransferBroker.AddJob queues it.
 * Files are added as local and remote name pairs but removed by local name only, and the display
 * name, priority, no-progress timeout and proxy are write-only.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer
{
    public interface INewDownloadJob
    {
        bool AddFile(string localName, string remoteName);
        bool RemoveFile(string localName);

        string DisplayName
        {
            set;
        }

        DownloadPriorityEnum Priority
        {
            set;
        }

        int NoProgressTimeout
        {
            set;
        }

        DownloadProxy Proxy
        {
            set;
        }
    }
}
