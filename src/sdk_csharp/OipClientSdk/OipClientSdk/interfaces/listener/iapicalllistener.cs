/*
 * Declares the callbacks shared by the asynchronous send and get listeners: acceptance, percent
 * complete, exceptions, cancel acknowledgement and a CanContinue query.
 */
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener
{
    public interface IApiCallListener
    {
        void NotifyApiCallAccepted();
        bool CanContinue();
        void NotifyPercentComplete(int percentComplete);
        void NotifyException(OipClientException ex);
        void NotifyCancelAcknowledged();
    }
}
