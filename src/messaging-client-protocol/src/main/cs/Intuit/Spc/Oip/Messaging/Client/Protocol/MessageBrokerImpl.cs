/*
 * Implements the message API on a transport that posts named JSON operations. A send groups a
 * bundle's messages by channel and makes one SendMessages call per channel; a get makes one
 * GetMessages call per channel request and passes the ids the history already holds for that
 * channel. The message history is the state both sides share: GetAll records what it returns
 * unless delivery is two-phase, and the ClearMessageHistory methods take entries out. Each
 * SendMessages and GetMessages call goes through RunCall, which polls the listener so the call can
 * be cancelled. The async variants run the same work on threads from StartAsync, which
 * WaitForAsyncCalls joins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Util;
using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Oip.Messaging.Client.Core;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Util;


namespace Intuit.Spc.Oip.Messaging.Client.Protocol
{
  /// <summary>
  /// Sends and gets messages through the Messaging service, keeps the message history, and runs the async
  /// calls on threads of their own.
  /// </summary>
  public class MessageBrokerImpl : IMessageBroker
  {
    protected ISpcfConfiguration mConfig;
    protected OipTransport mTransport;
    protected MessageHistory mHistory;
    /// <summary>
    /// Threads of async calls still running. Each thread is added before it starts and removes
    /// itself when done, and WaitForAsyncCalls joins a snapshot of the list.
    /// </summary>
    protected List<Thread> mAsyncCalls = new List<Thread>();

    public MessageBrokerImpl(ISpcfConfiguration config)
    {
      mConfig = config;
      mTransport = new OipTransport(config);
      mHistory = new MessageHistory(config.GetString(OipConfigKeys.PERSISTENCE_PATH),
        config.GetString(OipConfigKeys.CUSTOMER_ID));
    }

    //--------------------------------------------------------------------------
    // Sending

    public virtual IMessageResponse SendReceiveMessage(IClientContext ctxt, ISendableMessage msg, IDeliveryDirectives directives)
    {
      // The message is wrapped in a one-message bundle so it takes the same path as a bundle send,
      // and the first response of the result is returned.
      IBundle bundle = new BundleImpl();
      bundle.Add(msg, directives);
      return SendReceiveMessages(ctxt, bundle)[0];
    }

    /// <summary>Sends the bundle; one response per message, in the bundle's order.</summary>
    public virtual SpcfList<IMessageResponse> SendReceiveMessages(IClientContext ctxt, IBundle bundle)
    {
      return SendBundle(ctxt, bundle, new SendMessagesEmptyListener());
    }

    public virtual void SendMessagesAsync(ISendMessagesListener cback, IClientContext ctxt, IBundle messageBundle)
    {
      StartAsync(cback, delegate
      {
        try
        {
          // The callback itself is the listener SendBundle polls, so its CanContinue can cancel
          // the send between polls.
          cback.NotifyComplete(SendBundle(ctxt, messageBundle, cback));
        }
        catch (CallCancelledException e)
        {
          // A cancelled send that had already got responses reports them as ignored; one that had
          // sent nothing is acknowledged as cancelled.
          if (e.Sent != null)
          {
            cback.NotifyCancelIgnored(e.Sent);
          }
          else
          {
            cback.NotifyCancelAcknowledged();
          }
        }
      });
    }

    protected virtual SpcfList<IMessageResponse> SendBundle(IClientContext ctxt, IBundle bundle, ISendMessagesListener listener)
    {
      List<string> channels = new List<string>();
      Dictionary<string, JsonArray> messagesOfChannel = new Dictionary<string, JsonArray>();
      // This first pass checks each message and builds its JSON before any server call, so an
      // oversized payload throws with nothing sent.
      foreach (ISendableMessage message in bundle.MessageList)
      {
        // The bundle's directives for a message take precedence; the message's own directives are
        // used only when the bundle holds null for it.
        IDeliveryDirectives directives = bundle.GetDirectivesForMessage(message) ?? message.DeliveryDirectives;
        StringUtil.AssertIsNameType("Channel", directives.Channel);
        if (message.Payload != null && message.Payload.ExceedsMaxAllowableSize())
        {
          throw new InvalidParameterException("The payload of message " + message.MessageId + " exceeds "
            + message.Payload.MaxAllowableSize + " bytes.", "Payload");
        }
        // Channels are called in the order each first appears. For example, a on X, b on Y and c
        // on X give one call for X with a and c, then one call for Y with b.
        if (!messagesOfChannel.ContainsKey(directives.Channel))
        {
          channels.Add(directives.Channel);
          messagesOfChannel[directives.Channel] = new JsonArray();
        }
        messagesOfChannel[directives.Channel].Add(MessageToJson(message, directives));
      }
      Dictionary<string, IMessageResponse> responses = new Dictionary<string, IMessageResponse>();
      foreach (string channel in channels)
      {
        listener.NotifySendingMessagesForChannel(channel);
        JsonObject answer;
        try
        {
          answer = RunCall(listener, cancel => mTransport.Post(OipClientUtil.GenerateMessagingUrl(mConfig),
            "SendMessages", ctxt, new JsonObject { ["messages"] = messagesOfChannel[channel] }, cancel));
        }
        catch (CallCancelledException e) when (e.Answer != null || responses.Count > 0)
        {
          // A cancel with nothing answered yet passes up unchanged. Otherwise any answer that
          // arrived anyway is kept, and the responses so far are rethrown in bundle order as Sent.
          if (e.Answer != null)
          {
            AddResponses(responses, e.Answer);
          }
          throw new CallCancelledException(null, InBundleOrder(bundle, responses));
        }
        AddResponses(responses, answer);
        listener.NotifyMessagesSent(channel, messagesOfChannel[channel].Count);
        // Progress is the share of channels done, in integer percent; with three channels it
        // reports 33, 66 and 100.
        listener.NotifyPercentComplete((channels.IndexOf(channel) + 1) * 100 / channels.Count);
      }
      // Responses were collected by message id across the calls; this puts them back in the
      // bundle's order.
      return InBundleOrder(bundle, responses);
    }

    protected static void AddResponses(Dictionary<string, IMessageResponse> responses, JsonObject answer)
    {
      foreach (JsonNode response in answer["responses"].AsArray())
      {
        // A later response with the same id replaces an earlier one.
        responses[(string)response["id"]] = new MessageResponseImpl((string)response["id"],
          EnumHelper.ValueOfMessageResponse((string)response["type"]), (string)response["detail"]);
      }
    }

    protected static SpcfList<IMessageResponse> InBundleOrder(IBundle bundle, Dictionary<string, IMessageResponse> responses)
    {
      SpcfList<IMessageResponse> ordered = SpcfFactory.Instance.CreateArrayList<IMessageResponse>();
      // Messages without a response are left out, so the list can be shorter than the bundle.
      foreach (ISendableMessage message in bundle.MessageList.Where(message => responses.ContainsKey(message.MessageId)))
      {
        ordered.Add(responses[message.MessageId]);
      }
      return ordered;
    }

    //--------------------------------------------------------------------------
    // Getting

    public virtual IGetMessagesResponse GetMessages(IClientContext ctxt, SpcfList<IChannelMessagesRequest> channelRequests,
      int limit, bool twoPhaseDelivery)
    {
      return GetAll(ctxt, channelRequests, limit, twoPhaseDelivery, new GetMessagesEmptyListener());
    }

    public virtual IGetMessagesResponse GetMessages(IClientContext ctxt, SpcfList<IChannelMessagesRequest> channelRequests)
    {
      // Uses a limit of 0 and single-phase delivery, so the messages returned are also recorded in
      // the history.
      return GetMessages(ctxt, channelRequests, 0, false);
    }

    public virtual IGetMessagesResponse GetMessages(IClientContext ctxt, string channelName)
    {
      SpcfList<IChannelMessagesRequest> requests = SpcfFactory.Instance.CreateArrayList<IChannelMessagesRequest>();
      requests.Add(new ChannelMessagesRequestImpl { ChannelName = channelName });
      return GetMessages(ctxt, requests);
    }

    public virtual void GetMessagesAsync(IGetMessagesListener cback, IClientContext ctxt,
      SpcfList<IChannelMessagesRequest> channelRequests, int limit, bool twoPhaseDelivery)
    {
      StartAsync(cback, delegate
      {
        try
        {
          cback.NotifyComplete(GetAll(ctxt, channelRequests, limit, twoPhaseDelivery, cback));
        }
        catch (CallCancelledException)
        {
          // A cancel during a get is only acknowledged: messages got for earlier channels are
          // neither returned nor recorded.
          cback.NotifyCancelAcknowledged();
        }
      });
    }

    /// <summary>One server call per channel request; the messages got are recorded in the history at the end,
    /// unless delivery is two-phase.</summary>
    protected virtual IGetMessagesResponse GetAll(IClientContext ctxt, SpcfList<IChannelMessagesRequest> channelRequests,
      int limit, bool twoPhaseDelivery, IGetMessagesListener listener)
    {
      GetMessagesResponseImpl result = new GetMessagesResponseImpl();
      foreach (IChannelMessagesRequest request in channelRequests)
      {
        StringUtil.AssertIsNameType("ChannelName", request.ChannelName);
        listener.NotifyGettingMessagesForChannel(request.ChannelName);
        // A request's own context, when set, replaces the caller's context for that channel's
        // call.
        IChannelMessagesResponse response = GetChannelMessages(request.Context ?? ctxt, request.ChannelName, limit, listener);
        result.Add(response);
        listener.NotifyMessagesReceived(request.ChannelName, response.ReceivedCount);
        // Progress counts the channels answered so far; the second of four requests reports 2 *
        // 100 / 4 = 50.
        listener.NotifyPercentComplete(result.Channels.Size * 100 / channelRequests.Size);
      }
      // With two-phase delivery nothing is recorded here, and recording is left to
      // AcknowledgeTwoPhaseDelivery. Otherwise every message returned is recorded before the
      // response is handed back.
      if (!twoPhaseDelivery)
      {
        AcknowledgeTwoPhaseDelivery(result);
      }
      return result;
    }

    /// <summary>A channel's messages not in the history; a server error goes on the channel's response.</summary>
    protected virtual IChannelMessagesResponse GetChannelMessages(IClientContext ctxt, string channelName, int limit,
      IApiCallListener listener)
    {
      SpcfList<IReceivedMessage> messages = SpcfFactory.Instance.CreateArrayList<IReceivedMessage>();
      // The ids the history holds for this channel go to the server as the seen list.
      JsonObject args = new JsonObject
      {
        ["channel"] = channelName, ["limit"] = limit,
        ["seen"] = new JsonArray(mHistory.IdsForChannel(channelName).Select(id => (JsonNode)id).ToArray()),
      };
      JsonObject answer;
      try
      {
        answer = RunCall(listener, cancel => mTransport.Post(OipClientUtil.GenerateMessagingUrl(mConfig), "GetMessages",
          ctxt, args, cancel));
      }
      catch (OipClientException e) when (!(e is NetworkCommunicationException))
      {
        // A server error other than a network failure ends only this channel, as an empty response
        // that carries the error. A network failure or a cancel propagates and ends the whole get.
        return new ChannelMessagesResponseImpl(channelName, messages, false, e);
      }
      foreach (JsonNode message in answer["messages"].AsArray())
      {
        // Start or expire values that are missing or null become null dates.
        messages.Add(new ReceivedMessageImpl((string)message["id"], PayloadFromJson(message),
          mConfig.GetString(OipConfigKeys.TARGET_DOMAIN), (string)message["channel"],
          EnumHelper.ValueOfPriority((string)message["priority"]), CalendarFromJson(message["start"]),
          CalendarFromJson(message["expire"])));
      }
      // The server's more flag becomes the response's MayHaveUnretrievedMessages.
      return new ChannelMessagesResponseImpl(channelName, messages, (bool)answer["more"], null);
    }

    //--------------------------------------------------------------------------
    // Message history

    /// <summary>Records the message in the history; the list holds its id when it was not there.</summary>
    public virtual SpcfList<string> AcknowledgeTwoPhaseDelivery(string channel, string messageId)
    {
      SpcfList<string> acknowledged = SpcfFactory.Instance.CreateArrayList<string>();
      // Record reports whether the id was new, so an id already in the history is not listed.
      if (mHistory.Record(channel, messageId))
      {
        acknowledged.Add(messageId);
      }
      return acknowledged;
    }

    public virtual SpcfList<string> AcknowledgeTwoPhaseDelivery(IGetMessagesResponse gmResponse)
    {
      SpcfList<string> acknowledged = SpcfFactory.Instance.CreateArrayList<string>();
      // Messages are recorded in priority order, and only the newly recorded ids are returned.
      foreach (IReceivedMessage message in gmResponse.MessagesByPriority)
      {
        if (mHistory.Record(message.DeliveryDescription.ChannelName, message.MessageId))
        {
          acknowledged.Add(message.MessageId);
        }
      }
      return acknowledged;
    }

    public virtual int ClearMessageHistoryForChannel(string channelName)
    {
      // Each Remove call takes a test of channel and id and returns how many history entries it
      // removed.
      return mHistory.Remove((channel, id) => channel == channelName);
    }

    public virtual int ClearMessageHistoryForMessage(string channelName, string messageId)
    {
      return mHistory.Remove((channel, id) => channel == channelName && id == messageId);
    }

    public virtual int ClearMessageHistoryForMessages(string channelName, SpcfList<object> messageIds)
    {
      return mHistory.Remove((channel, id) => channel == channelName && messageIds.Contains(id));
    }

    public virtual int ClearMessageHistory(IGetMessagesResponse response)
    {
      // Channel and id are joined with a tab into one key, so news and m1 give news, a tab, then
      // m1. Each history entry then costs one set lookup.
      HashSet<string> delivered = new HashSet<string>(response.MessagesByPriority.Select(message =>
        message.DeliveryDescription.ChannelName + "\t" + message.MessageId));
      return mHistory.Remove((channel, id) => delivered.Contains(channel + "\t" + id));
    }

    public virtual int ClearMessageHistory()
    {
      return mHistory.Remove((channel, id) => true);
    }

    //--------------------------------------------------------------------------
    // Server and network

    public virtual bool CanConnect()
    {
      return CanConnect(mConfig.GetInt(OipConfigKeys.TIMEOUT_MILLIS));
    }

    public virtual bool CanConnect(int timeoutMillis)
    {
      try
      {
        // AssertCanConnect turns every client exception from the ping into
        // NetworkCommunicationException, so any of them ends as false; other exceptions pass
        // through.
        AssertCanConnect(timeoutMillis);
        return true;
      }
      catch (NetworkCommunicationException)
      {
        return false;
      }
    }

    public virtual void AssertCanConnect()
    {
      AssertCanConnect(mConfig.GetInt(OipConfigKeys.TIMEOUT_MILLIS));
    }

    /// <summary>Pings the ServerManager; a NetworkCommunicationException when it does not answer.</summary>
    public virtual void AssertCanConnect(int timeoutMillis)
    {
      try
      {
        // The ping sends no context and no arguments, and it uses the given timeout rather than
        // the configured one.
        mTransport.Post(OipClientUtil.GenerateServerManagerUrl(mConfig), "Ping", null, null, timeoutMillis,
          CancellationToken.None);
      }
      catch (OipClientException e) when (!(e is NetworkCommunicationException))
      {
        throw new NetworkCommunicationException("The server refused a ping: " + e.Message, e);
      }
    }

    public virtual bool IsNetworkAvailable()
    {
      return NetworkInterface.GetIsNetworkAvailable();
    }

    public virtual void AssertNetworkAvailable()
    {
      if (!IsNetworkAvailable())
      {
        throw new NetworkCommunicationException("No network interface of this machine is up.");
      }
    }

    public virtual bool IsPrivilegedSupported()
    {
      // Any value other than true, in any letter case, counts as not supported.
      return "true".Equals(LoadServerInfo().GetItem("PrivilegedSupported"), StringComparison.OrdinalIgnoreCase);
    }

    public virtual SpcfMap<string, string> LoadServerInfo()
    {
      SpcfMap<string, string> info = SpcfFactory.Instance.CreateHashMap<string, string>();
      foreach (KeyValuePair<string, JsonNode> entry in Call(OipClientUtil.GenerateServerManagerUrl(mConfig),
        "ServerInfo", null, null)["info"].AsObject())
      {
        // Each value in the answer's info object is cast to string, so the map holds the server's
        // info as text.
        info.Add(entry.Key, (string)entry.Value);
      }
      return info;
    }

    //--------------------------------------------------------------------------
    // Calls and the wire

    protected virtual JsonObject Call(string url, string op, IClientContext ctxt, JsonObject args)
    {
      return mTransport.Post(url, op, ctxt, args, CancellationToken.None);
    }

    /// <summary>Runs a server call, asking the listener every AsyncThreadDelay ms whether it can continue;
    /// when it cannot, the call is cancelled (CallCancelledException, with the answer if it came anyway).</summary>
    protected virtual JsonObject RunCall(IApiCallListener listener, Func<CancellationToken, JsonObject> call)
    {
      // A listener that already cannot continue stops the call before it starts, with no answer
      // and nothing sent.
      if (!listener.CanContinue())
      {
        throw new CallCancelledException(null, null);
      }
      using CancellationTokenSource cancel = new CancellationTokenSource();
      Task<JsonObject> running = Task.Run(() => call(cancel.Token));
      // The wait runs in slices of the configured ASYNC_THREAD_DELAY; with 250 ms and a call that
      // takes one second, the listener is asked about four times.
      while (!((IAsyncResult)running).AsyncWaitHandle.WaitOne(mConfig.GetInt(OipConfigKeys.ASYNC_THREAD_DELAY)))
      {
        if (!listener.CanContinue())
        {
          // The token is cancelled and the call is then waited on without a limit, so this returns
          // only once the transport call ends; a result that arrived anyway is attached.
          cancel.Cancel();
          ((IAsyncResult)running).AsyncWaitHandle.WaitOne();
          throw new CallCancelledException(running.IsCompletedSuccessfully ? running.Result : null, null);
        }
      }
      // GetResult rethrows the call's own exception rather than an AggregateException.
      return running.GetAwaiter().GetResult();
    }

    /// <summary>Runs the work on a thread of its own, after NotifyApiCallAccepted; a failure goes to NotifyException.</summary>
    protected virtual void StartAsync(IApiCallListener listener, Action work)
    {
      Thread thread = new Thread(delegate ()
      {
        try
        {
          listener.NotifyApiCallAccepted();
          work();
        }
        catch (OipClientException e)
        {
          listener.NotifyException(e);
        }
        catch (System.Exception e)
        {
          // Exceptions that are not client exceptions are wrapped, so the listener receives only
          // OipClientException.
          listener.NotifyException(new OipClientException(e.Message, e));
        }
        finally
        {
          lock (mAsyncCalls)
          {
            // Removing in finally drops the thread from the list however the work ended.
            mAsyncCalls.Remove(Thread.CurrentThread);
          }
        }
      });
      // A background thread does not keep the process alive after the main code ends.
      thread.IsBackground = true;
      lock (mAsyncCalls)
      {
        // The thread is added before it starts, so it cannot finish and remove itself before it is
        // in the list.
        mAsyncCalls.Add(thread);
      }
      thread.Start();
    }

    public virtual void WaitForAsyncCalls(int timeoutMillis)
    {
      // One deadline is shared by all threads. With 1000 ms and a first thread that takes 700, the
      // second gets about 300, and a passed deadline gives 0.
      DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeoutMillis);
      Thread[] running;
      lock (mAsyncCalls)
      {
        // Threads started after this snapshot are not waited for.
        running = mAsyncCalls.ToArray();
      }
      foreach (Thread thread in running)
      {
        thread.Join(TimeSpan.FromTicks(Math.Max(0, (deadline - DateTime.UtcNow).Ticks)));
      }
    }

    protected static JsonObject MessageToJson(ISendableMessage message, IDeliveryDirectives directives)
    {
      // A message without a payload is sent with empty content and no properties.
      IPayload payload = message.Payload ?? new PayloadImpl();
      JsonObject properties = new JsonObject();
      foreach (string key in payload.PropertyKeysOrdered)
      {
        properties[key] = payload.GetProperty(key);
      }
      // Content is written as base64, unset dates as null and the priority as its enum name;
      // PayloadFromJson and CalendarFromJson read this same shape back.
      return new JsonObject
      {
        ["id"] = message.MessageId, ["channel"] = directives.Channel,
        ["payload"] = Convert.ToBase64String(payload.PayloadContent), ["properties"] = properties,
        ["start"] = directives.StartDate == null ? null : StringUtil.GetStringFromCal(directives.StartDate),
        ["expire"] = directives.ExpireDate == null ? null : StringUtil.GetStringFromCal(directives.ExpireDate),
        ["priority"] = directives.Priority.ToString(), ["stage"] = directives.MessageStage,
        ["suspended"] = message.IsSuspended(),
      };
    }

    protected static IPayload PayloadFromJson(JsonNode message)
    {
      IPayload payload = new PayloadImpl();
      // Reverses MessageToJson's encoding: the base64 content first, then each property as a
      // string.
      payload.PayloadBytes = Convert.FromBase64String((string)message["payload"]);
      foreach (KeyValuePair<string, JsonNode> property in message["properties"].AsObject())
      {
        payload.SetProperty(property.Key, (string)property.Value);
      }
      return payload;
    }

    protected static SpcfCalendar CalendarFromJson(JsonNode time)
    {
      // A null node, from an absent or null JSON value, gives a null date.
      return time == null ? null : StringUtil.GetCalFromString((string)time);
    }

    /// <summary>A call stopped because its listener could not continue.</summary>
    protected class CallCancelledException : System.Exception
    {
      /// <summary>
      /// SendBundle fills Sent with a null Answer, and RunCall sets Answer alone.
      /// </summary>
      public CallCancelledException(JsonObject answer, SpcfList<IMessageResponse> sent)
      {
        Answer = answer;
        Sent = sent;
      }

      /// <summary>The server's answer, where the call finished anyway.</summary>
      public JsonObject Answer { get; }

      /// <summary>The responses of a send that finished anyway.</summary>
      public SpcfList<IMessageResponse> Sent { get; }
    }
  }
}
