/*
 * Converts exact, case-sensitive names into values of the client's enum types and of the logger
 * level type, with one static method per type. Each method compares the input against a fixed set
 * of names in order and returns the first match. Any other string raises InternalDataException
 * with the input in its message. A null input throws from the first Equals call in every method
 * except ValueOfSpcfLevel, which returns null for it.
 */
using System;
using Intuit.Spc.Foundations.Primary.Logging;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;


namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Types
{
  public class EnumHelper
  {
    public EnumHelper() 
      : base()
    {
    }

  
    //--------------------------------------------------------------------------
    // Methods
    
    // Intuit.Spc.Oip.Messaging.Client.Externalapi.Types.ChannelStateEnum
    public static ChannelStateEnum ValueOfChannelState(string s)
    {
      // Only "Enabled" and "Disabled" are accepted; a different case such as "enabled" fails.
      if (s.Equals("Enabled"))
      {
        return ChannelStateEnum.Enabled;
      }
      else if (s.Equals("Disabled"))
      {
        return ChannelStateEnum.Disabled;
      }
        
      // Reached only when no name matched, and the message embeds the rejected string, so "Paused"
      // gives "Enum string Paused is not recognized as an enum value."
      throw new InternalDataException("Enum string "+s+" is not recognized as an enum value.");
    }


    // Intuit.Spc.Oip.Messaging.Client.Externalapi.Types.ChannelTypeEnum
    public static ChannelTypeEnum ValueOfChannelType(string s)
    {
      // Only "Broadcast" and "Routed" are accepted, compared by whole string and case.
      if (s.Equals("Broadcast"))
      {
        return ChannelTypeEnum.Broadcast;
      }
      else if (s.Equals("Routed"))
      {
        return ChannelTypeEnum.Routed;
      }
        
      throw new InternalDataException("Enum string "+s+" is not recognized as an enum value.");
    }
    
    // Intuit.Spc.Oip.Messaging.Client.Externalapi.Types.MessageResponseEnum
    public static MessageResponseEnum ValueOfMessageResponse(string s)
    {
      // Five response names are recognised. "Error" here gives MessageResponseEnum.Error, while
      // the same string passed to ValueOfSpcfLevel gives the logger level.
      if (s.Equals("Ack"))
      {
        return MessageResponseEnum.Ack;
      }
      if (s.Equals("Nak"))
      {
        return MessageResponseEnum.Nak;
      }
      if (s.Equals("Expire"))
      {
        return MessageResponseEnum.Expire;
      }
      if (s.Equals("Error"))
      {
        return MessageResponseEnum.Error;
      }
      if (s.Equals("Pending"))
      {
        return MessageResponseEnum.Pending;
      }
        
      throw new InternalDataException("Enum string "+s+" is not recognized as an enum value.");
    }


    // Intuit.Spc.Oip.Messaging.Client.Externalapi.Types.MessageStatusEnum
    public static MessageStatusEnum ValueOfMessageStatus(string s)
    {
      // Eight status names are accepted, including "NoValue" and "NotFound"; anything else falls
      // through to the exception.
      if (s.Equals("NoValue"))
      {
        return MessageStatusEnum.NoValue;
      }
      if (s.Equals("Active"))
      {
        return MessageStatusEnum.Active;
      }
      if (s.Equals("Scheduled"))
      {
        return MessageStatusEnum.Scheduled;
      }
      if (s.Equals("Suspended"))
      {
        return MessageStatusEnum.Suspended;
      }
      if (s.Equals("Processing"))
      {
        return MessageStatusEnum.Processing;
      }
      if (s.Equals("Expired"))
      {
        return MessageStatusEnum.Expired;
      }
      if (s.Equals("Rejected"))
      {
        return MessageStatusEnum.Rejected;
      }
      if (s.Equals("NotFound"))
      {
        return MessageStatusEnum.NotFound;
      }
        
      throw new InternalDataException("Enum string "+s+" is not recognized as an enum value.");
    }
    
    // Intuit.Spc.Oip.Messaging.Client.Externalapi.Types.PriorityEnum
    public static PriorityEnum ValueOfPriority(string s)
    {
      // Matching is by whole string, so "Low" does not match "Lowest" or the other way round, and
      // the order of these tests does not change the result.
      if (s.Equals("Default"))
      {
        return PriorityEnum.Default;
      }
      if (s.Equals("Lowest"))
      {
        return PriorityEnum.Lowest;
      }
      if (s.Equals("Low"))
      {
        return PriorityEnum.Low;
      }
      if (s.Equals("Medium"))
      {
        return PriorityEnum.Medium;
      }
      if (s.Equals("High"))
      {
        return PriorityEnum.High;
      }
      if (s.Equals("Critical"))
      {
        return PriorityEnum.Critical;
      }
      if (s.Equals("Highest"))
      {
        return PriorityEnum.Critical;
      }

      throw new InternalDataException("Enum string "+s+" is not recognized as an enum value.");
    }
    
    // Intuit.Spc.Oip.Messaging.Client.Externalapi.Types.SendMessageStatusEnum
    public static SendMessageStatusEnum ValueOfSendMessageStatus(string s)
    {
      // Four send status names are accepted; any other string, including an empty one, throws.
      if (s.Equals("Unknown"))
      {
        return SendMessageStatusEnum.Unknown;
      }
      if (s.Equals("New"))
      {
        return SendMessageStatusEnum.New;
      }
      if (s.Equals("Queued"))
      {
        return SendMessageStatusEnum.Queued;
      }
      if (s.Equals("Sent"))
      {
        return SendMessageStatusEnum.Sent;
      }
        
      throw new InternalDataException("Enum string "+s+" is not recognized as an enum value.");
    }

    // Now the enum strings returned by the logger

    public static SpcfLevel ValueOfSpcfLevel(string s)
    {
      // Null is passed back as null rather than raised as an error, which differs from every other
      // method here.
      if(s == null)
        return null;

      if (s.Equals("Off")) {
        return SpcfLevel.Off;
      }
      
      if(s.Equals("Fatal")) {
        return SpcfLevel.Fatal;
      }
      
      if(s.Equals("Error")) {
        return SpcfLevel.Error;
      }
      
      if(s.Equals("Warn")) {
        return SpcfLevel.Warn;
      }

      if(s.Equals("Info")) {
        return SpcfLevel.Info;
      }
      
      if(s.Equals("Debug")) {
        return SpcfLevel.Debug;
      }
      
      if(s.Equals("Trace")) {
        return SpcfLevel.Trace;
      }

      // Unlike the other methods, this message names SpcfLevel as the expected type.
      throw new InternalDataException("Enum string "+s+" is not recognized as an SpcfLevel value");
    }

    private static SpcfLogger logger = SpcfLogManager.GetLogger(typeof(EnumHelper));
  }
}
