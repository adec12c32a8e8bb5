/*
 * Checks, without a server, the objects the factory builds: payload properties, message ids,
 * bundles, channel configs and download jobs. It then checks the payload size limit and the order
 * in which GetMessagesResponseImpl returns messages from several channels. Received builds the
 * two-message lists used in the ordering test.
 */
using System.Linq;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Oip.Messaging.Client.Core;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Factory;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Util;
using Xunit;

namespace OipClient.Tests
{
  public class CoreTests
  {
    [Fact]
    public void FactoryCreatesEachCoreObjectByName()
    {
      IPayload payload = OipFactory.CreatePayload();
      payload.ContentType = "text/plain";
      // Properties are set as b then a, yet PropertyKeysOrdered gives a, b, content-type. The keys
      // come back sorted, and setting ContentType adds a "content-type" property.
      payload.SetProperty("b", "2");
      payload.SetProperty("a", "1");
      Assert.Equal("text/plain", payload.GetProperty(ReservedPropertyValues.CONTENT_TYPE));
      Assert.Equal(new[] { "a", "b", "content-type" }, payload.PropertyKeysOrdered);

      ISendableMessage message = OipFactory.CreateSendableMessage(payload);
      ISendableMessage second = OipFactory.CreateSendableMessage();
      // Each new sendable message gets a fresh, well-formed id, with or without a payload.
      Assert.True(StringUtil.IsMessageId(message.MessageId));
      Assert.NotEqual(message.MessageId, second.MessageId);
      Assert.Same(payload, message.Payload);
      Assert.Equal(PriorityEnum.Default, message.DeliveryDirectives.Priority);

      IDeliveryDirectives directives = OipFactory.CreateDeliveryDirectives();
      IBundle bundle = OipFactory.CreateBundle();
      // The bundle keeps messages in the order they were added. It returns the directives passed
      // with each message, not the message's own DeliveryDirectives.
      bundle.Add(second, second.DeliveryDirectives);
      bundle.Add(message, directives);
      Assert.Equal(new[] { second, message }, bundle.MessageList);
      Assert.Same(directives, bundle.GetDirectivesForMessage(message));

      IMessageChannel channel = OipFactory.CreateMessageChannel();
      channel.ChannelConfig = OipFactory.CreateBroadcastChannelConfig();
      Assert.Equal(ChannelTypeEnum.Broadcast, channel.ChannelConfig.Type);
      IRoutedChannelConfig routed = OipFactory.CreateRoutedChannelConfig();
      routed.AddDestination("desk");
      Assert.Equal(ChannelTypeEnum.Routed, routed.Type);
      Assert.Equal(new object[] { "desk" }, routed.Destinations);
      routed.ResetDestinations();
      Assert.Empty(routed.Destinations);

      INewDownloadJob job = OipFactory.CreateDownloadJob();
      Assert.True(job.AddFile("a.txt", "http://files.test/a.txt"));
      // AddFile returns false for a file name already in the job, even with a different URL.
      Assert.False(job.AddFile("a.txt", "http://files.test/b.txt"));
      Assert.True(job.RemoveFile("a.txt"));
      // The new-job object is also the queued-job type, which is how its file list is read.
      Assert.Empty(((IQueuedDownloadJob)job).Files);
    }

    [Fact]
    public void PayloadSizeCountsContentAndPropertyTextAgainstTheMaximum()
    {
      IPayload payload = OipFactory.CreatePayload();
      // Worked example: the content is the maximum minus 4 bytes. The key "ab" and value "cd" add
      // 4 characters, reaching exactly the maximum, which does not exceed it. The key "e" with an
      // empty value adds 1 more and goes over, so keys count even when their value is empty.
      payload.PayloadBytes = new byte[payload.MaxAllowableSize - 4];
      payload.SetProperty("ab", "cd");
      Assert.False(payload.ExceedsMaxAllowableSize());
      payload.SetProperty("e", "");
      Assert.True(payload.ExceedsMaxAllowableSize());
    }

    [Fact]
    public void MessagesByPriorityPutCriticalFirstAndKeepTheOrderWithinAPriority()
    {
      GetMessagesResponseImpl response = new GetMessagesResponseImpl();
      // An empty response has no first message and returns null rather than throwing.
      Assert.Null(response.FirstMessage);
      response.Add(new ChannelMessagesResponseImpl("a", Received("1", PriorityEnum.Low, "2", PriorityEnum.Critical), false, null));
      // Channel a holds 1 (Low) and 2 (Critical); channel b holds 3 (Low) and 4 (Critical). The
      // true flag on b is what MayHaveUnretrievedMessages reports below.
      response.Add(new ChannelMessagesResponseImpl("b", Received("3", PriorityEnum.Low, "4", PriorityEnum.Critical), true, null));
      // The order 2, 4, 1, 3 puts every Critical message before every Low one. Within one
      // priority, channel a's message comes before channel b's, the order in which the channels
      // were added.
      Assert.Equal(new[] { "2", "4", "1", "3" }, response.MessagesByPriority.Select(message => message.MessageId));
      Assert.Equal("2", response.FirstMessage.MessageId);
      Assert.Equal(4, response.MessageCount);
      Assert.Equal(new[] { "a", "b" }, response.Channels);
      Assert.True(response.GetMessagesForChannel("b").MayHaveUnretrievedMessages());
      // A channel with no entry gives null.
      Assert.Null(response.GetMessagesForChannel("c"));
    }

    /// <summary>
    /// All other constructor arguments are fixed, so the two messages differ only in id and
    /// priority.
    /// </summary>
    private static SpcfList<IReceivedMessage> Received(string id1, PriorityEnum priority1, string id2, PriorityEnum priority2)
    {
      SpcfList<IReceivedMessage> messages = SpcfFactory.Instance.CreateArrayList<IReceivedMessage>();
      messages.Add(new ReceivedMessageImpl(id1, null, "default", "c", priority1, null, null));
      messages.Add(new ReceivedMessageImpl(id2, null, "default", "c", priority2, null, null));
      return messages;
    }
  }
}
