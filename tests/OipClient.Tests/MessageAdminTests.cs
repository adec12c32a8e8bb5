/*
 * Exercises message administration through the privileged broker against TestServer. It covers
 * finding a sent message, suspending and resuming it, status changes driven by start and expire
 * dates, moving messages to another stage, and clearing a channel. xUnit builds a new instance for
 * each test, so each test gets its own broker and creates its own channel. At builds times
 * relative to now, and MessagingTests.Bundle groups messages for the batch calls.
 */
using System.Linq;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Util;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Impl;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;
using Xunit;

namespace OipClient.Tests
{
  public class MessageAdminTests
  {
    private readonly IClientContext mCtxt = new SimpleClientContext();
    private readonly IOipBroker mBroker = TestServer.NewBroker();

    /// <summary>
    /// Shorthand for the privileged view of this test's broker.
    /// </summary>
    private IPrivMessageBroker Priv
    {
      get { return mBroker.PrivMessageBroker; }
    }

    [Fact]
    public void SentMessageIsFoundWithItsPayloadAndDirectives()
    {
      string channel = TestServer.NewChannel(mBroker, PriorityEnum.Low);
      ISendableMessage message = TestServer.Message(channel, "find me");
      message.Payload.SetProperty("k", "v");
      // The stage is set before sending and must come back unchanged from FindMessageById.
      message.DeliveryDirectives.MessageStage = 4;
      TestServer.Send(mBroker, message);
      ISendableMessage found = Priv.FindMessageById(mCtxt, message.MessageId);
      Assert.Equal(message.MessageId, found.MessageId);
      Assert.Equal("find me", TestServer.Text(found));
      Assert.Equal("v", found.Payload.GetProperty("k"));
      Assert.Equal(channel, found.DeliveryDirectives.Channel);
      Assert.Equal(PriorityEnum.Low, found.DeliveryDirectives.Priority);
      Assert.Equal(4, found.DeliveryDirectives.MessageStage);
      Assert.False(found.IsSuspended());
      // A malformed id is refused with InvalidParameterException rather than giving a not-found
      // result.
      Assert.Throws<InvalidParameterException>(() => Priv.FindMessageById(mCtxt, "not-an-id"));
    }

    [Fact]
    public void SuspendedMessageIsSkippedUntilResumed()
    {
      string channel = TestServer.NewChannel(mBroker);
      ISendableMessage message = TestServer.Message(channel, "paused");
      TestServer.Send(mBroker, message);
      Priv.SetMessageSuspended(mCtxt, message.MessageId, true);
      Assert.True(Priv.IsMessageSuspended(mCtxt, message.MessageId));
      Assert.Equal(MessageStatusEnum.Suspended, Priv.GetMessageStatus(mCtxt, message.MessageId));
      // A suspended message is not returned by GetMessages: the count is 0 while suspended and 1
      // after resuming.
      Assert.Equal(0, mBroker.MessageBroker.GetMessages(mCtxt, channel).MessageCount);
      Priv.SetMessageSuspended(mCtxt, message.MessageId, false);
      Assert.Equal(1, mBroker.MessageBroker.GetMessages(mCtxt, channel).MessageCount);
    }

    [Fact]
    public void StatusFollowsStartAndExpireAsMessagesAreUpdated()
    {
      string channel = TestServer.NewChannel(mBroker);
      ISendableMessage message = TestServer.Message(channel, "later");
      // A start date one hour ahead (3600000 ms) leaves the message Scheduled.
      message.DeliveryDirectives.StartDate = At(3600000);
      TestServer.Send(mBroker, message);
      Assert.Equal(MessageStatusEnum.Scheduled, Priv.GetMessageStatus(mCtxt, message.MessageId));

      message.DeliveryDirectives.StartDate = At(-1000);
      // In the batch, the message already on the server gets Ack and the never-sent one gets Nak.
      // Responses come back in bundle order.
      SpcfList<IMessageResponse> responses = Priv.UpdateMessages(mCtxt, MessagingTests.Bundle(message, TestServer.Message(channel, "new")));
      Assert.Equal(new[] { MessageResponseEnum.Ack, MessageResponseEnum.Nak }, responses.Select(response => response.Type));
      // With the start date moved one second into the past, the updated message is Active.
      Assert.Equal(MessageStatusEnum.Active, Priv.GetMessageStatus(mCtxt, message.MessageId));

      message.DeliveryDirectives.ExpireDate = At(-500);
      Priv.UpdateMessages(mCtxt, MessagingTests.Bundle(message));
      // An expire date half a second in the past makes the message Expired once it is updated.
      Assert.Equal(MessageStatusEnum.Expired, Priv.GetMessageStatus(mCtxt, message.MessageId));
      Priv.DeleteMessage(mCtxt, message.MessageId);
      // A deleted message reports NotFound instead of throwing, but deleting it a second time
      // throws OipClientException.
      Assert.Equal(MessageStatusEnum.NotFound, Priv.GetMessageStatus(mCtxt, message.MessageId));
      Assert.Throws<OipClientException>(() => Priv.DeleteMessage(mCtxt, message.MessageId));
    }

    [Fact]
    public void MessagesMovedToAnotherStageLeaveTheDefaultStage()
    {
      string channel = TestServer.NewChannel(mBroker);
      ISendableMessage moved = TestServer.Message(channel, "moved");
      mBroker.MessageBroker.SendReceiveMessages(mCtxt, MessagingTests.Bundle(moved, TestServer.Message(channel, "stays")));
      SpcfList<string> ids = SpcfFactory.Instance.CreateArrayList<string>();
      ids.Add(moved.MessageId);
      // Only the first message moves, to stage 3. Afterwards GetMessages on the channel returns
      // just "stays", so the moved message no longer appears there.
      Priv.TransitionMessagesStage(mCtxt, ids, 3);
      Assert.Equal(3, Priv.FindMessageById(mCtxt, moved.MessageId).DeliveryDirectives.MessageStage);
      Assert.Equal(new[] { "stays" }, mBroker.MessageBroker.GetMessages(mCtxt, channel).MessagesByPriority.Select(TestServer.Text));
    }

    [Fact]
    public void ClearChannelRemovesTheMessagesOfAStatusAndStageOrAll()
    {
      string channel = TestServer.NewChannel(mBroker);
      ISendableMessage suspended = TestServer.Message(channel, "suspended");
      ISendableMessage active = TestServer.Message(channel, "active");
      mBroker.MessageBroker.SendReceiveMessages(mCtxt, MessagingTests.Bundle(suspended, active));
      Priv.SetMessageSuspended(mCtxt, suspended.MessageId, true);
      // Clearing with a status and a stage removes only the matching suspended message, and the
      // active one remains.
      Priv.ClearChannel(mCtxt, channel, MessageStatusEnum.Suspended, 0);
      Assert.Equal(MessageStatusEnum.NotFound, Priv.GetMessageStatus(mCtxt, suspended.MessageId));
      Assert.Equal(MessageStatusEnum.Active, Priv.GetMessageStatus(mCtxt, active.MessageId));
      // The overload without status or stage removes every remaining message in the channel.
      Priv.ClearChannel(mCtxt, channel);
      Assert.Equal(MessageStatusEnum.NotFound, Priv.GetMessageStatus(mCtxt, active.MessageId));
    }

    /// <summary>
    /// Returns now shifted by the given milliseconds; a negative offset gives a time in the past.
    /// </summary>
    private static SpcfCalendar At(long millisFromNow)
    {
      SpcfCalendar time = SpcfCalendar.Now;
      time.TimeInMilliseconds += millisFromNow;
      return time;
    }
  }
}
