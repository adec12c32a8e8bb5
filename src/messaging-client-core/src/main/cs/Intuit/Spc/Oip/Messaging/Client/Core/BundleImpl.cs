/*
 * Keeps a bundle's messages in a list, which holds their order, and in a map from each message to
 * its directives. Add updates both, and the broker reads MessageList and GetDirectivesForMessage
 * when it sends.
 */
using System.Collections.Generic;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;


namespace Intuit.Spc.Oip.Messaging.Client.Core
{
  /// <summary>
  /// Messages to send together, in the order added, each with its directives.
  /// </summary>
  public class BundleImpl : IBundle
  {
    protected SpcfList<ISendableMessage> mMessages = SpcfFactory.Instance.CreateArrayList<ISendableMessage>();
    /// <summary>
    /// Keys are compared by reference, so two distinct message objects are both kept even when they
    /// compare equal.
    /// </summary>
    protected Dictionary<ISendableMessage, IDeliveryDirectives> mDirectives =
      new Dictionary<ISendableMessage, IDeliveryDirectives>(ReferenceEqualityComparer.Instance);

    public BundleImpl()
    {
    }

    public virtual void Add(ISendableMessage message, IDeliveryDirectives directives)
    {
      // Adding a message already in the bundle replaces its directives. It keeps its first
      // position and is not counted twice.
      if (!mDirectives.ContainsKey(message))
      {
        mMessages.Add(message);
      }
      mDirectives[message] = directives;
    }

    public virtual IDeliveryDirectives GetDirectivesForMessage(ISendableMessage message)
    {
      IDeliveryDirectives directives;
      // A message that was never added gives null.
      return mDirectives.TryGetValue(message, out directives) ? directives : null;
    }

    public virtual SpcfCollection<ISendableMessage> MessageList
    {
      get { return mMessages; }
    }

    public virtual int Size
    {
      get { return mMessages.Size; }
    }
  }
}
