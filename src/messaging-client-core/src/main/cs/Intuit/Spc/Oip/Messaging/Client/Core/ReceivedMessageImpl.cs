/*
 * Holds a received message's id, payload, domain, channel, priority, start date and expiry date,
 * all fixed by the constructor and exposed only through getters. The delivery-description getters
 * read these same fields.
 */
using Intuit.Spc.Foundations.Portability.Util;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;


namespace Intuit.Spc.Oip.Messaging.Client.Core
{
  /// <summary>
  /// A message got from a channel; it is its own delivery description.
  /// </summary>
  public class ReceivedMessageImpl : IReceivedMessage, IDeliveryDescription
  {
    protected string mMessageId;
    protected IPayload mPayload;
    /// <summary>
    /// In the broker this is the configured TARGET_DOMAIN, not a value from the server's answer.
    /// </summary>
    protected string mDomain;
    protected string mChannelName;
    protected PriorityEnum mPriority;
    protected SpcfCalendar mStartDate;
    protected SpcfCalendar mExpireDate;
    /// <summary>
    /// Taken when the object is built, which in the broker is while the server's answer is being
    /// parsed, not when the customer's code reads the message.
    /// </summary>
    protected SpcfCalendar mReceiveDate = SpcfCalendar.Now;

    public ReceivedMessageImpl(string messageId, IPayload payload, string domain, string channelName,
      PriorityEnum priority, SpcfCalendar startDate, SpcfCalendar expireDate)
    {
      mMessageId = messageId;
      mPayload = payload;
      mDomain = domain;
      mChannelName = channelName;
      mPriority = priority;
      mStartDate = startDate;
      mExpireDate = expireDate;
    }

    public virtual string MessageId
    {
      get { return mMessageId; }
    }

    public virtual IPayload Payload
    {
      get { return mPayload; }
    }

    public virtual IDeliveryDescription DeliveryDescription
    {
      get { return this; }
    }

    public virtual string Domain
    {
      get { return mDomain; }
    }

    public virtual string ChannelName
    {
      get { return mChannelName; }
    }

    public virtual PriorityEnum Priority
    {
      get { return mPriority; }
    }

    /// <summary>
    /// May be null when the server sent no date, since the broker passes CalendarFromJson's null
    /// through.
    /// </summary>
    public virtual SpcfCalendar StartDate
    {
      get { return mStartDate; }
    }

    public virtual SpcfCalendar ExpireDate
    {
      get { return mExpireDate; }
    }

    /// <summary>When the client got the message from the server.</summary>
    public virtual SpcfCalendar ClientReceiveDate
    {
      get { return mReceiveDate; }
    }

    /// <summary>When the message was handed to the customer's code: the same call as the client's receipt.</summary>
    public virtual SpcfCalendar CustomerReceiveDate
    {
      get { return mReceiveDate; }
    }
  }
}
