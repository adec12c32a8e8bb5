/*
 * Implements the send-messages listener with no behaviour: every notification is ignored and
 * CanContinue always returns true. It can therefore be passed wherever a listener is required but
 * no progress reporting or cancellation is wanted.
 */
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Primary.Logging;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;


namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener
{
  public class SendMessagesEmptyListener : ISendMessagesListener
  {
    
    private static SpcfLogger logger = SpcfLogManager.GetLogger(typeof(SendMessagesEmptyListener));

    
    //------------------------------------------------------------------------------
    // constructors/destructors

    public SendMessagesEmptyListener() 
      : base()
    {
    }

    //------------------------------------------------------------------------------
    // interface methods

    public virtual bool CanContinue()
    {
      // Always true, so this listener never signals a stop through this method.
      return true;
    }

    public virtual void NotifyMessagesSent(string channelName, int count)
    {
      // do nothing
    }

    public virtual void NotifySendingMessagesForChannel(string channelName)
    {
      // do nothing
    }

    public virtual void NotifyPercentComplete(int percentComplete)
    {
      // do nothing
    }

    /// <summary>
    /// The result list is ignored, including when it is null.
    /// </summary>
    public virtual void NotifyComplete(SpcfList<IMessageResponse> result)
    {
      // do nothing
    }

    /// <summary>
    /// Exceptions reported here are swallowed; nothing is logged or rethrown.
    /// </summary>
    public virtual void NotifyException(OipClientException ex)
    {
      // do nothing
    }

    public virtual void NotifyCancelIgnored(SpcfList<IMessageResponse> result)
    {
      // do nothing
    }


    public virtual void NotifyApiCallAccepted()
    {
      // do nothing
    }



    public virtual void NotifyCancelAcknowledged()
    {
      // do nothing
    }


  }//end of class
}
