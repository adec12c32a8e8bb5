using System;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Factory;


namespace Intuit.Spc.Oip.Messaging.Client.Core
{
  /// <summary>
  /// A message to send. It gets its id when it is made: 32 hex digits of a new Guid, '-' and 8 digits.
  /// </summary>
  public class SendableMessageImpl : ISendableMessage
  {
    protected string mMessageId;
    protected IPayload mPayload;
    protected IDeliveryDirectives mDeliveryDirectives = new DeliveryDirectivesImpl();
    protected bool mSuspended;

    public SendableMessageImpl()
    {
      mMessageId = Guid.NewGuid().ToString("N") + "-" + OipFactory.NextIncrementValue;
    }

    /// <summary>The message id; set only for a message read back from the server.</summary>
    public virtual string MessageId
    {
      get { return mMessageId; }
      set { mMessageId = value; }
    }

    public virtual IPayload Payload
    {
      get { return mPayload; }
    }

    public virtual void SetPayload(IPayload payload, string setNullJ2C)
    {
      mPayload = payload;
    }

    public virtual IDeliveryDirectives DeliveryDirectives
    {
      get { return mDeliveryDirectives; }
    }

    public virtual bool IsSuspended()
    {
      return mSuspended;
    }

    public virtual bool Suspended
    {
      set { mSuspended = value; }
    }
  }
}
