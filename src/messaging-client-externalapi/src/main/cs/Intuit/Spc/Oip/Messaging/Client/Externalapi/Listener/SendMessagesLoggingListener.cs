/*
 * Turns each send-messages callback into one line of text, which Output writes to the class logger
 * at debug level and, when the constructor flag was true, also to the console. The parameterless
 * constructor leaves that flag false, so only the logger receives output. NotifyComplete
 * summarises each response in the result list by its position. CanContinue always returns true, so
 * this listener never asks to stop.
 */
using System;
using System.Text;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Primary.Logging;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;


namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener
{
  /// <summary>
  /// Simple implementation to use for debugging,
  /// uses logger to dump messages, and optionally,
  /// echos to the console.
  /// </summary>
  public class SendMessagesLoggingListener : ISendMessagesListener
  {
 
    // ------------------------------------------------------------------------------
    // members

    protected bool mWriteToConsole;

    private static SpcfLogger logger = SpcfLogManager.GetLogger(typeof(SendMessagesLoggingListener));


    // ------------------------------------------------------------------------------
    // constructors/destructors

    public SendMessagesLoggingListener()
      : base()
    {
    }

    public SendMessagesLoggingListener(bool writeToConsole)
      : base()
    {
      mWriteToConsole = writeToConsole;
    }

    // ------------------------------------------------------------------------------
    // interface methods

    public virtual void NotifyMessagesSent(string channelName, int count)
    {
      Output("notifyMessagesSend: "+channelName+", "+count);
    }

    public virtual void NotifyCancelAcknowledged()
    {
      Output("notifyCancelAcknowledged");
    }


    public virtual void NotifySendingMessagesForChannel(string channelName)
    {
      Output("notifySendingMessagesForChannel: "+channelName);
    }

    public virtual void NotifyPercentComplete(int percentComplete)
    {
      Output("notifyPercentComplete: "+percentComplete);
    }

    public virtual void NotifyComplete(SpcfList<IMessageResponse> result)
    {
      StringBuilder sb = new StringBuilder("");

      // A null list gets a fixed message instead of iteration; an empty list yields just
      // "notifyComplete: ".
      if (result == null)
      {
        sb.Append("no IMessageResponse result objects in array");
      }
      else
      {
        int i = 0;
        foreach(IMessageResponse response in result)
        {
          // NAK entries show their Detail and others their Type. For two responses where only the
          // second is a NAK with detail x, the text is "[0] " plus the first Type, then " [1] Nak
          // - x ", with a trailing space.
          if (response.IsTypeNAK())
          {
            sb.Append("["+i+"] Nak - "+response.Detail+" ");
          }
          else
          {
            sb.Append("["+i+"] "+response.Type+" ");
          }
          i++;
        }
      }

      Output("notifyComplete: "+sb);
    }

    public virtual void NotifyException(OipClientException ex)
    {
      Output("notifyException: "+ex.Message);
    }

    public virtual void NotifyCancelIgnored(SpcfList<IMessageResponse> result)
    {
      // The list is concatenated directly, so the logged text is whatever the list's ToString
      // produces.
      Output("notifyCancelIgnored: "+result);
    }


    public virtual void NotifyApiCallAccepted()
    {
      Output("nofifyApiCallAccepted");
    }


    public virtual bool CanContinue()
    {
      return true;
    }


    // ------------------------------------------------------------------------------
    // utility methods

    private void Output(string s)
    {
      logger.Debug(s);
      
      if(mWriteToConsole == true)
        SpcfSystem.SystemWriteOut(s); 
    }
  }
}
