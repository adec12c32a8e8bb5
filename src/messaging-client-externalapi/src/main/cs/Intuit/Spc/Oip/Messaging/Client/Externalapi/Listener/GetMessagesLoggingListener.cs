/*
 * Reports each get-messages callback as one line of text naming the callback and its arguments.
 * Output sends that line to the class logger at debug level and, when the constructor flag is
 * true, also to the console. CanContinue always returns true, so this listener never asks for the
 * operation to stop.
 */
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Primary.Logging;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;


namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener
{
  public class GetMessagesLoggingListener : IGetMessagesListener
  {
    //------------------------------------------------------------------------------
    // members

    protected bool mWriteToConsole;

    private static SpcfLogger logger = SpcfLogManager.GetLogger(typeof(GetMessagesLoggingListener));

    //------------------------------------------------------------------------------
    // constructors/destructors

    public GetMessagesLoggingListener(bool writeToConsole)
    {
      mWriteToConsole = writeToConsole;
    }

    //------------------------------------------------------------------------------
    // interface methods

    public virtual void NotifyMessagesReceived (string channelName, int count)
    {
      Output("notifyMessagesReceived: "+channelName+", "+count);

    }

    public virtual void NotifyGettingMessagesForChannel (string channelName)
    {
      Output("notifyGettingMessagesForChannel: "+channelName);
    }

    public virtual void NotifyPercentComplete(int percentComplete)
    {
      Output("notifyPercentComplete: "+percentComplete);
    }

    public virtual void NotifyComplete(IGetMessagesResponse result)
    {
      // The response is concatenated into the text, so what appears is that object's ToString.
      Output("notifyComplete: "+result);
    }

    public virtual void NotifyException(OipClientException ex)
    {
      // Only the exception message is written; cause details and suggested resolution are not
      // included.
      Output("notifyException: "+ex.Message);
    }

    public virtual void NotifyApiCallAccepted()
    {
      Output("nofifyApiCallAccepted");
    }


    public virtual void NotifyCancelAcknowledged()
    {
      Output("notifyCancelAcknowledged");
    }


    public virtual bool CanContinue()
    {
      return true;
    }


    //------------------------------------------------------------------------------
    // utility methods

    private void Output(string s)
    {
      // Debug logging happens on every call, whatever the console flag.
      logger.Debug(s);
      if(mWriteToConsole == true)
        SpcfSystem.SystemWriteOut(s); 
    }




  }//end of class
}
