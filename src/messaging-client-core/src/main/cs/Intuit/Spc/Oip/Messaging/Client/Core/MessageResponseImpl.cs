/*
 * Holds the id of the message answered, the response type and a detail text, all fixed at
 * construction. Each IsType method tests the type against one enum value.
 */
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;


namespace Intuit.Spc.Oip.Messaging.Client.Core
{
  /// <summary>
  /// The server's answer to one message sent or updated.
  /// </summary>
  public class MessageResponseImpl : IMessageResponse
  {
    protected string mSourceMessageId;
    protected MessageResponseEnum mType;
    protected string mDetail;

    public MessageResponseImpl(string sourceMessageId, MessageResponseEnum type, string detail)
    {
      mSourceMessageId = sourceMessageId;
      mType = type;
      mDetail = detail;
    }

    /// <summary>
    /// Each of these four tests holds for just one MessageResponseEnum value, so at most one of
    /// them is true for a response.
    /// </summary>
    public virtual bool IsTypeACK()
    {
      return mType == MessageResponseEnum.Ack;
    }

    public virtual bool IsTypeNAK()
    {
      return mType == MessageResponseEnum.Nak;
    }

    public virtual bool IsTypeEXP()
    {
      return mType == MessageResponseEnum.Expire;
    }

    public virtual bool IsTypePENDING()
    {
      return mType == MessageResponseEnum.Pending;
    }

    public virtual string SourceMessageId
    {
      get { return mSourceMessageId; }
    }

    public virtual MessageResponseEnum Type
    {
      get { return mType; }
    }

    public virtual string Detail
    {
      get { return mDetail; }
    }
  }
}
