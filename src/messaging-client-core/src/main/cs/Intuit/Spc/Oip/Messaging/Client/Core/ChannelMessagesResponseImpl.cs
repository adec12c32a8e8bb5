/*
 * Carries what the broker got for one channel request, fixed by the constructor and read through
 * getters. The broker fills it either with the parsed messages and the server's more flag, or with
 * an empty list, false and the error.
 */
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;


namespace Intuit.Spc.Oip.Messaging.Client.Core
{
  /// <summary>
  /// One channel's messages, or the error that getting them met.
  /// </summary>
  public class ChannelMessagesResponseImpl : IChannelMessagesResponse
  {
    protected string mChannelName;
    protected SpcfList<IReceivedMessage> mReceivedMessages;
    protected bool mMayHaveMore;
    protected OipClientException mException;

    public ChannelMessagesResponseImpl(string channelName, SpcfList<IReceivedMessage> receivedMessages,
      bool mayHaveMore, OipClientException exception)
    {
      mChannelName = channelName;
      mReceivedMessages = receivedMessages;
      mMayHaveMore = mayHaveMore;
      mException = exception;
    }

    public virtual bool MayHaveUnretrievedMessages()
    {
      return mMayHaveMore;
    }

    public virtual string ChannelName
    {
      get { return mChannelName; }
    }

    public virtual int ReceivedCount
    {
      // The count is the size of the list given to the constructor, so a response built by the
      // broker for an error has a count of 0.
      get { return mReceivedMessages.Size; }
    }

    public virtual SpcfList<IReceivedMessage> ReceivedMessages
    {
      get { return mReceivedMessages; }
    }

    public virtual OipClientException Exception
    {
      get { return mException; }
    }
  }
}
