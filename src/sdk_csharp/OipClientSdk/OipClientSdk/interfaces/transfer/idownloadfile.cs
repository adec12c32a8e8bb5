/*
 * Declares the read-only progress and status of one file in a download job. It gives the local and
 * remote names, total and transferred bytes, percent complete and state. It also gives an error
 * code, a specific error code, an error description and an error time.
 */
using Intuit.Spc.Foundations.Portability.Util;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer
{
    public interface IDownloadFile
    {
        bool IsCompleted();
        string LocalName
        {
            get;
        }

        string RemoteName
        {
            get;
        }

        long BytesTotal
        {
            get;
        }

        long BytesTransferred
        {
            get;
        }

        double PercentComplete
        {
            get;
        }

        DownloadFileStateEnum Status
        {
            get;
        }

        int ErrorCode
        {
            get;
        }

        int ErrorCodeSpecific
        {
            get;
        }

        string ErrorDescription
        {
            get;
        }

        SpcfCalendar ErrorTime
        {
            get;
        }
    }
}
