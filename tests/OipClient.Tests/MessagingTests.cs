/*
 * Exercises the messaging side of an OIP broker against the in-process server that TestServer
 * starts. It covers sending bundles and reading the per-message responses, reading channels back
 * with limits, stages and two-phase delivery, clearing persisted history, and the asynchronous
 * calls with their listeners. Each test creates its own channels under fresh random names through
 * TestServer.NewChannel, so messages stored by one test are not read by another. The Bundle and
 * Requests helpers at the bottom build the inputs that SendReceiveMessages and GetMessages take,
 * and two listener subclasses drive the cancellation paths.
 */
using System.Linq;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Util;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Factory;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Impl;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;
using Xunit;

namespace OipClient.Tests
{
  public class MessagingTests
  {
    /// <summary>
    /// A plain client context used by most calls of a test; xUnit builds a new instance of the
    /// class for each test, so each test also gets its own broker in mBroker.
    /// </summary>
    private readonly IClientContext mCtxt = new SimpleClientContext();
    private readonly IOipBroker mBroker = TestServer.NewBroker();

    [Fact]
    public void TwoMessagesSentComeBackHighestPriorityFirstWithTheChannelDefaults()
    {
      // Channel defaults are Medium priority and a 3600 s time to live, which the end of the test
      // reads back from the stored message.
      string channel = TestServer.NewChannel(mBroker, PriorityEnum.Medium, 3600);
      ISendableMessage first = TestServer.Message(channel, "first");
      first.Payload.ContentType = "text/plain";
      // Only the second message overrides priority; the first keeps PriorityEnum.Default, which
      // the test expects the channel's Medium to replace.
      ISendableMessage second = TestServer.Message(channel, "second", PriorityEnum.Critical);
      SpcfList<IMessageResponse> responses = mBroker.MessageBroker.SendReceiveMessages(mCtxt, Bundle(first, second));
      // One response per message, in bundle order, each carrying the id of the message it answers.
      Assert.Equal(new[] { first.MessageId, second.MessageId }, responses.Select(response => response.SourceMessageId));
      Assert.All(responses, response => Assert.True(response.IsTypeACK()));

      SpcfList<IReceivedMessage> got = mBroker.MessageBroker.GetMessages(mCtxt, channel).MessagesByPriority;
      // MessagesByPriority puts the Critical message first even though it was sent second.
      Assert.Equal(new[] { "second", "first" }, got.Select(TestServer.Text));
      // got[1] is the message sent with Default priority, so its delivery description shows what
      // the channel filled in.
      IDeliveryDescription description = got[1].DeliveryDescription;
      Assert.Equal(PriorityEnum.Medium, description.Priority);
      Assert.Equal(channel, description.ChannelName);
      // The channel's 3600 s time to live becomes 3600 × 1000 = 3600000 ms between StartDate and
      // ExpireDate.
      Assert.Equal(3600000, description.ExpireDate.TimeInMilliseconds - description.StartDate.TimeInMilliseconds);
      Assert.Equal("text/plain", got[1].Payload.ContentType);
    }

    [Fact]
    public void SendAnswersNakForAnUnknownOrDisabledChannelAndExpireForAnExpiredMessage()
    {
      string channel = TestServer.NewChannel(mBroker);
      string disabled = TestServer.NewChannel(mBroker);
      mBroker.PrivMessageBroker.SetChannelState(mCtxt, disabled, ChannelStateEnum.Disabled);
      ISendableMessage expired = TestServer.Message(channel, "late");
      // ExpireDate is set to now and then moved one second back, so the message is already expired
      // when the send is checked.
      expired.DeliveryDirectives.ExpireDate = SpcfCalendar.Now;
      expired.DeliveryDirectives.ExpireDate.TimeInMilliseconds -= 1000;
      // Three messages in one bundle: one to a name never created, the expired one, and one to the
      // disabled channel; the responses are expected in that order.
      SpcfList<IMessageResponse> responses = mBroker.MessageBroker.SendReceiveMessages(mCtxt, Bundle(
        TestServer.Message(TestServer.NewName(), "lost"), expired, TestServer.Message(disabled, "off")));
      Assert.Equal(new[] { MessageResponseEnum.Nak, MessageResponseEnum.Expire, MessageResponseEnum.Nak },
        responses.Select(response => response.Type));
      Assert.Contains("does not exist", responses[0].Detail);
      Assert.Contains("disabled", responses[2].Detail);
      // Nothing reached the valid channel, not even the expired message addressed to it.
      Assert.Equal(0, mBroker.MessageBroker.GetMessages(mCtxt, channel).MessageCount);
    }

    [Fact]
    public void OversizedPayloadIsRefusedBeforeSending()
    {
      ISendableMessage big = TestServer.Message(TestServer.NewChannel(mBroker), "");
      // One byte over MaxAllowableSize; the test expects the client to throw
      // InvalidParameterException instead of returning a response.
      big.Payload.PayloadBytes = new byte[big.Payload.MaxAllowableSize + 1];
      Assert.Throws<InvalidParameterException>(() => TestServer.Send(mBroker, big));
    }

    [Fact]
    public void LimitLeavesTheRestForTheNextGet()
    {
      string channel = TestServer.NewChannel(mBroker);
      mBroker.MessageBroker.SendReceiveMessages(mCtxt, Bundle(TestServer.Message(channel, "1"),
        TestServer.Message(channel, "2"), TestServer.Message(channel, "3")));
      // A limit of 2 with two-phase delivery off: the first read returns the first two of three
      // messages sent and flags that more may be waiting.
      IChannelMessagesResponse first = mBroker.MessageBroker.GetMessages(mCtxt, Requests(channel), 2, false)
        .GetMessagesForChannel(channel);
      Assert.Equal(new[] { "1", "2" }, first.ReceivedMessages.Select(TestServer.Text));
      Assert.True(first.MayHaveUnretrievedMessages());
      // The same call again gets only the remaining message and no longer flags unretrieved ones,
      // so each read leaves behind only what it did not return.
      IChannelMessagesResponse rest = mBroker.MessageBroker.GetMessages(mCtxt, Requests(channel), 2, false)
        .GetMessagesForChannel(channel);
      Assert.Equal(new[] { "3" }, rest.ReceivedMessages.Select(TestServer.Text));
      Assert.False(rest.MayHaveUnretrievedMessages());
    }

    [Fact]
    public void IncludeStageOfTheRequestOrElseOfTheCallSelectsStages()
    {
      string channel = TestServer.NewChannel(mBroker);
      ISendableMessage staged = TestServer.Message(channel, "two");
      // Stage 2 on this message only; the other keeps the channel's default stage 0 from
      // NewChannel.
      staged.DeliveryDirectives.MessageStage = 2;
      mBroker.MessageBroker.SendReceiveMessages(mCtxt, Bundle(TestServer.Message(channel, "zero"), staged));
      StronglyTypedClientContext ctxt = new StronglyTypedClientContext();
      SpcfList<int> stages = SpcfFactory.Instance.CreateArrayList<int>();
      stages.Add(2);
      // A call-level filter that includes only stage 2, so the first read returns "two".
      ctxt.IncludedStages = stages;
      SpcfList<IChannelMessagesRequest> requests = Requests(channel);
      Assert.Equal("two", TestServer.Text(mBroker.MessageBroker.GetMessages(ctxt, requests).FirstMessage));
      // An IncludeStage of "0" set in the request's own context wins over the call context's
      // IncludedStages, so the same call now returns "zero".
      requests[0].Context = new SimpleChannelRequestContext();
      requests[0].Context.Set("IncludeStage", "0", "string");
      Assert.Equal("zero", TestServer.Text(mBroker.MessageBroker.GetMessages(ctxt, requests).FirstMessage));
    }

    [Fact]
    public void HistoryKeepsAMessageFromComingTwiceUntilCleared()
    {
      // One persistence folder passed to two brokers, so the second broker starts with the
      // delivery history of the first.
      string path = System.IO.Directory.CreateTempSubdirectory("oip-history").FullName;
      IOipBroker broker = TestServer.NewBroker(path);
      string channel = TestServer.NewChannel(broker);
      ISendableMessage message = TestServer.Message(channel, "once");
      TestServer.Send(broker, message);
      Assert.Equal(1, broker.MessageBroker.GetMessages(mCtxt, channel).MessageCount);
      // The second read is empty because the broker's history records that the message was already
      // delivered.
      Assert.Equal(0, broker.MessageBroker.GetMessages(mCtxt, channel).MessageCount);

      // A new broker on the same path still skips the message, so the history outlives the broker
      // instance.
      IOipBroker later = TestServer.NewBroker(path);
      Assert.Equal(0, later.MessageBroker.GetMessages(mCtxt, channel).MessageCount);
      // Clearing the history of an id never delivered clears 0 entries; clearing the whole channel
      // clears the 1 entry, and the message comes again.
      Assert.Equal(0, later.MessageBroker.ClearMessageHistoryForMessage(channel, TestServer.NewName()));
      Assert.Equal(1, later.MessageBroker.ClearMessageHistoryForChannel(channel));
      IGetMessagesResponse again = later.MessageBroker.GetMessages(mCtxt, channel);
      Assert.Equal(message.MessageId, again.FirstMessage.MessageId);
      // Clearing by a response removes the history of each message it holds, 1 here, so the next
      // read returns it once more; the final call clears every channel and again finds that 1
      // entry.
      Assert.Equal(1, later.MessageBroker.ClearMessageHistory(again));
      Assert.Equal(1, later.MessageBroker.GetMessages(mCtxt, channel).MessageCount);
      Assert.Equal(1, later.MessageBroker.ClearMessageHistory());
    }

    [Fact]
    public void TwoPhaseDeliveryComesAgainUntilAcknowledged()
    {
      string channel = TestServer.NewChannel(mBroker);
      ISendableMessage message = TestServer.Message(channel, "twice");
      TestServer.Send(mBroker, message);
      // With two-phase delivery on (last argument true), a read keeps returning the message until
      // it is acknowledged, so the second read gets it again.
      Assert.Equal(1, mBroker.MessageBroker.GetMessages(mCtxt, Requests(channel), 0, true).MessageCount);
      IGetMessagesResponse again = mBroker.MessageBroker.GetMessages(mCtxt, Requests(channel), 0, true);
      // Acknowledging a response returns the ids it acknowledged; acknowledging the same id by
      // channel afterwards returns none.
      Assert.Equal(new[] { message.MessageId }, mBroker.MessageBroker.AcknowledgeTwoPhaseDelivery(again));
      Assert.Empty(mBroker.MessageBroker.AcknowledgeTwoPhaseDelivery(channel, message.MessageId));
      Assert.Equal(0, mBroker.MessageBroker.GetMessages(mCtxt, Requests(channel), 0, true).MessageCount);
    }

    [Fact]
    public void UnknownChannelPutsAnErrorOnItsOwnResponseOnly()
    {
      string channel = TestServer.NewChannel(mBroker);
      string unknown = TestServer.NewName();
      TestServer.Send(mBroker, TestServer.Message(channel, "here"));
      // The unknown channel's request comes first, and the known channel's is borrowed from a
      // second Requests call so both sit in one list.
      SpcfList<IChannelMessagesRequest> requests = Requests(unknown);
      requests.Add(Requests(channel)[0]);
      IGetMessagesResponse response = mBroker.MessageBroker.GetMessages(mCtxt, requests);
      // The error is attached only to the unknown channel's response, while the other channel
      // still delivers its message.
      Assert.Equal("Channel not found", response.GetMessagesForChannel(unknown).Exception.Message);
      Assert.Null(response.GetMessagesForChannel(channel).Exception);
      Assert.Equal("here", TestServer.Text(response.FirstMessage));
    }

    [Fact]
    public void AsyncSendAndGetReportThroughTheStoresEventListeners()
    {
      string channel = TestServer.NewChannel(mBroker);
      SendMessagesStoresEventListener sent = new SendMessagesStoresEventListener();
      // The async send returns at once; the listener records progress and WaitUntil polls its
      // IsFinished.
      mBroker.MessageBroker.SendMessagesAsync(sent, mCtxt, Bundle(TestServer.Message(channel, "async")));
      TestServer.WaitUntil(sent.IsFinished);
      Assert.True(sent.IsApiCallAccepted());
      // The listener reports sent counts as the channel name, a bar and the count, so one message
      // gives channel + "|1".
      Assert.Equal(channel + "|1", sent.MessagesSend);
      Assert.Equal(100, sent.PercentComplete);
      Assert.True(sent.CompleteResponse[0].IsTypeACK());

      GetMessagesStoresEventListener got = new GetMessagesStoresEventListener();
      mBroker.MessageBroker.GetMessagesAsync(got, mCtxt, Requests(channel), 0, false);
      TestServer.WaitUntil(got.IsFinished);
      // The get listener names the channel it is reading and reports received counts in the same
      // name|count form.
      Assert.Equal(channel, got.GettingMessagesForChannel);
      Assert.Equal(channel + "|1", got.MessagesReceived);
      Assert.Equal("async", TestServer.Text(got.CompleteResponse.FirstMessage));
    }

    [Fact]
    public void CancelledAsyncCallsAreAcknowledgedAndFailuresReported()
    {
      string channel = TestServer.NewChannel(mBroker);
      // With mAfterFirstChannel left false, CanContinue answers false at its first check, so the
      // send is cancelled, acknowledged, and has no complete response.
      CancellingSendListener cancelledSend = new CancellingSendListener();
      mBroker.MessageBroker.SendMessagesAsync(cancelledSend, mCtxt, Bundle(TestServer.Message(channel, "never")));
      TestServer.WaitUntil(cancelledSend.IsFinished);
      Assert.True(cancelledSend.IsCancelAck());
      Assert.Null(cancelledSend.Complete);

      // A message is stored first so that the cancelled get can be shown to leave it on the
      // channel.
      TestServer.Send(mBroker, TestServer.Message(channel, "kept"));
      CancellingGetListener cancelledGet = new CancellingGetListener();
      mBroker.MessageBroker.GetMessagesAsync(cancelledGet, mCtxt, Requests(channel), 0, false);
      TestServer.WaitUntil(cancelledGet.IsFinished);
      Assert.True(cancelledGet.IsCancelAck());
      Assert.Equal(new[] { "kept" }, mBroker.MessageBroker.GetMessages(mCtxt, channel).MessagesByPriority.Select(TestServer.Text));

      ISendableMessage first = TestServer.Message(channel, "first");
      // CanContinue stays true until MessagesSend is set for the first channel and then turns
      // false; the test expects this cancel to be ignored and the responses produced so far to be
      // handed over.
      CancellingSendListener partial = new CancellingSendListener { mAfterFirstChannel = true };
      mBroker.MessageBroker.SendMessagesAsync(partial, mCtxt, Bundle(first, TestServer.Message(TestServer.NewChannel(mBroker), "no")));
      TestServer.WaitUntil(partial.IsCancelIgnored);
      Assert.Equal(first.MessageId, partial.mSent[0].SourceMessageId);

      SendMessagesStoresEventListener failed = new SendMessagesStoresEventListener();
      // "no name" is expected to be rejected, and the async call reports the
      // InvalidParameterException through the listener's Exception property instead of throwing
      // it.
      mBroker.MessageBroker.SendMessagesAsync(failed, mCtxt, Bundle(TestServer.Message("no name", "x")));
      TestServer.WaitUntil(failed.IsFinished);
      Assert.IsType<InvalidParameterException>(failed.Exception);
    }

    /// <summary>
    /// Adds each message with its own delivery directives in argument order, which is the order the
    /// send responses follow.
    /// </summary>
    internal static IBundle Bundle(params ISendableMessage[] messages)
    {
      IBundle bundle = OipFactory.CreateBundle();
      foreach (ISendableMessage message in messages)
      {
        bundle.Add(message, message.DeliveryDirectives);
      }
      return bundle;
    }

    /// <summary>
    /// Builds a one-element request list for a single channel with the factory's defaults; callers
    /// may add requests or set the first one's Context.
    /// </summary>
    private static SpcfList<IChannelMessagesRequest> Requests(string channel)
    {
      SpcfList<IChannelMessagesRequest> requests = SpcfFactory.Instance.CreateArrayList<IChannelMessagesRequest>();
      requests.Add(OipFactory.CreateChannelMessagesRequest());
      requests[0].ChannelName = channel;
      return requests;
    }

    /// <summary>Cancels at once, or once the first channel's messages were sent.</summary>
    private class CancellingSendListener : SendMessagesStoresEventListener
    {
      /// <summary>
      /// False cancels at the first check; true waits until the first channel's send count is
      /// recorded.
      /// </summary>
      public bool mAfterFirstChannel;
      public SpcfList<IMessageResponse> mSent;

      public override bool CanContinue()
      {
        // MessagesSend stays null until the listener records a send, so this is true only while
        // mAfterFirstChannel is set and nothing has been reported yet.
        return mAfterFirstChannel && MessagesSend == null;
      }

      public override void NotifyCancelIgnored(SpcfList<IMessageResponse> result)
      {
        // Keeps the responses for the test before the base listener records the ignored cancel.
        mSent = result;
        base.NotifyCancelIgnored(result);
      }
    }

    private class CancellingGetListener : GetMessagesStoresEventListener
    {
      public CancellingGetListener()
      {
        // Set in the constructor so the flag is in place before the listener is passed to
        // GetMessagesAsync; the test expects the get to end with a cancel acknowledgement.
        mDebugCancelCall = true;
      }
    }
  }
}
