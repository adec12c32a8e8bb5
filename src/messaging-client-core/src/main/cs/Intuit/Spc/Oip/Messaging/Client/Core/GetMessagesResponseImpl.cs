/*
 * Collects the per-channel responses of one get-messages call in a list. Each read derives a view
 * from that list: the merged messages sorted by priority, their total count, the channel names or
 * the first message.
 */
using System.Linq;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;


namespace Intuit.Spc.Oip.Messaging.Client.Core
{
  /// <summary>
  /// The answer to a get-messages call: one response per channel asked, in the order asked.
  /// </summary>
  public class GetMessagesResponseImpl : IGetMessagesResponse
  {
    protected SpcfList<IChannelMessagesResponse> mResponses =
      SpcfFactory.Instance.CreateArrayList<IChannelMessagesResponse>();

    public GetMessagesResponseImpl()
    {
    }

    public virtual void Add(IChannelMessagesResponse response)
    {
      mResponses.Add(response);
    }

    public virtual IChannelMessagesResponse GetMessagesForChannel(string channelName)
    {
      // Names must match exactly. A channel that was not asked gives null, and when a channel was
      // asked twice only its first response is found.
      return mResponses.FirstOrDefault(response => response.ChannelName == channelName);
    }

    /// <summary>All messages, the highest priority (Critical) first, in the order got within a priority.</summary>
    public virtual SpcfList<IReceivedMessage> MessagesByPriority
    {
      get
      {
        // The list is built afresh on each read, so changing it leaves the response untouched, and
        // each read sorts all messages again.
        SpcfList<IReceivedMessage> messages = SpcfFactory.Instance.CreateArrayList<IReceivedMessage>();
        foreach (IReceivedMessage message in mResponses.SelectMany(response => response.ReceivedMessages)
          .OrderByDescending(message => message.DeliveryDescription.Priority))
        {
          messages.Add(message);
        }
        return messages;
      }
    }

    public virtual int MessageCount
    {
      // Counts every message, whichever channel it came from; three channels with 3, 0 and 2
      // messages give 5.
      get { return mResponses.Sum(response => response.ReceivedCount); }
    }

    public virtual SpcfList<string> Channels
    {
      get
      {
        SpcfList<string> channels = SpcfFactory.Instance.CreateArrayList<string>();
        foreach (IChannelMessagesResponse response in mResponses)
        {
          // A channel asked twice appears twice here.
          channels.Add(response.ChannelName);
        }
        return channels;
      }
    }

    public virtual IReceivedMessage FirstMessage
    {
      get
      {
        SpcfList<IReceivedMessage> messages = MessagesByPriority;
        return messages.Size == 0 ? null : messages[0];
      }
    }
  }
}
