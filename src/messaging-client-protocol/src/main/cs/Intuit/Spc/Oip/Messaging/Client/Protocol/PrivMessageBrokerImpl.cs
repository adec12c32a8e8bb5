/*
 * Sends the privileged channel, destination and message operations as JSON requests and maps the
 * answers back to client types. Every public method builds its arguments as a JsonObject and sends
 * them through ChannelCall or MessageCall. Those two differ only in the service URL they take from
 * mConfig before handing over to Call. ChannelToJson and ChannelFromJson translate channels both
 * ways, with the channel type choosing between broadcast and routed fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Oip.Messaging.Client.Core;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Impl;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Util;


namespace Intuit.Spc.Oip.Messaging.Client.Protocol
{
  /// <summary>
  /// The privileged calls: channel and destination administration through the ChannelManager service,
  /// message administration through the MessageManager service.
  /// </summary>
  public class PrivMessageBrokerImpl : MessageBrokerImpl, IPrivMessageBroker
  {
    /// <summary>
    /// The configuration goes to the base, whose mConfig supplies the service URLs used below.
    /// </summary>
    public PrivMessageBrokerImpl(ISpcfConfiguration config) : base(config)
    {
    }

    //--------------------------------------------------------------------------
    // Channels and destinations

    public virtual void CreateChannel(IClientContext ctxt, IMessageChannel channel)
    {
      // The name is checked here, before the request is built.
      StringUtil.AssertIsNameType("ChannelName", channel.ChannelName);
      ChannelCall("CreateChannel", ctxt, new JsonObject { ["channel"] = ChannelToJson(channel) });
    }

    public virtual IMessageChannel GetChannel(IClientContext ctxt, string channelName)
    {
      // The answer's channel object is decoded by ChannelFromJson, which picks broadcast or routed
      // from its type field.
      return ChannelFromJson(ChannelCall("GetChannel", ctxt, new JsonObject { ["name"] = channelName })["channel"]);
    }

    public virtual void UpdateChannel(IClientContext ctxt, IMessageChannel channel)
    {
      ChannelCall("UpdateChannel", ctxt, new JsonObject { ["channel"] = ChannelToJson(channel) });
    }

    public virtual void ClearChannel(IClientContext ctxt, string channelName)
    {
      // This overload sends only the name; the one below narrows the clear with a status and a
      // stage.
      ChannelCall("ClearChannel", ctxt, new JsonObject { ["name"] = channelName });
    }

    /// <summary>Removes the channel's messages of that status and stage.</summary>
    public virtual void ClearChannel(IClientContext ctxt, string channelName, MessageStatusEnum status, int stage)
    {
      // The status goes as the enum's name and the stage as a number, so a stage of 2 is sent as
      // the number 2 next to the status name.
      ChannelCall("ClearChannel", ctxt, new JsonObject
      {
        ["name"] = channelName, ["status"] = status.ToString(), ["stage"] = stage,
      });
    }

    public virtual void DeleteChannel(IClientContext ctxt, string channelName)
    {
      ChannelCall("DeleteChannel", ctxt, new JsonObject { ["name"] = channelName });
    }

    public virtual ChannelStateEnum GetChannelState(IClientContext ctxt, string channelName)
    {
      // The state comes back as a string, and EnumHelper maps it to ChannelStateEnum.
      return EnumHelper.ValueOfChannelState((string)ChannelCall("GetChannelState", ctxt,
        new JsonObject { ["name"] = channelName })["state"]);
    }

    public virtual void SetChannelState(IClientContext ctxt, string channelName, ChannelStateEnum newState)
    {
      ChannelCall("SetChannelState", ctxt, new JsonObject { ["name"] = channelName, ["state"] = newState.ToString() });
    }

    public virtual void UpdateDestination(IClientContext ctxt, IDeliveryDestination deliveryDestination)
    {
      // Only the destination name is checked; the description and endpoint go as given.
      StringUtil.AssertIsNameType("DestinationName", deliveryDestination.DestinationName);
      ChannelCall("UpdateDestination", ctxt, new JsonObject
      {
        ["destination"] = new JsonObject
        {
          ["name"] = deliveryDestination.DestinationName, ["description"] = deliveryDestination.Description,
          ["endpointUri"] = deliveryDestination.EndpointUri,
        },
      });
    }

    public virtual IDeliveryDestination GetDestination(IClientContext ctxt, string destinationName)
    {
      // The name, description and endpoint are read from the answer's destination object into a
      // new DeliveryDestinationImpl.
      JsonNode destination = ChannelCall("GetDestination", ctxt, new JsonObject { ["name"] = destinationName })["destination"];
      return new DeliveryDestinationImpl
      {
        DestinationName = (string)destination["name"], Description = (string)destination["description"],
        EndpointUri = (string)destination["endpointUri"],
      };
    }

    //--------------------------------------------------------------------------
    // Messages

    public virtual ISendableMessage FindMessageById(IClientContext ctxt, string messageId)
    {
      // The id format is checked before any request, and a bad id throws InvalidParameterException
      // naming messageId.
      if (!StringUtil.IsMessageId(messageId))
      {
        throw new InvalidParameterException("'" + messageId + "' is not a message id.", "messageId");
      }
      // Payload, suspension and delivery directives are all read from the one message object in
      // the answer.
      JsonNode found = MessageCall("FindMessage", ctxt, new JsonObject { ["id"] = messageId })["message"];
      SendableMessageImpl message = new SendableMessageImpl();
      message.MessageId = (string)found["id"];
      message.SetPayload(PayloadFromJson(found), null);
      message.Suspended = (bool)found["suspended"];
      // Channel, start, expire, priority and stage are set on the directives object the new
      // message exposes.
      IDeliveryDirectives directives = message.DeliveryDirectives;
      directives.Channel = (string)found["channel"];
      directives.StartDate = CalendarFromJson(found["start"]);
      directives.ExpireDate = CalendarFromJson(found["expire"]);
      directives.Priority = EnumHelper.ValueOfPriority((string)found["priority"]);
      directives.MessageStage = (int)found["stage"];
      return message;
    }

    public virtual void SetMessageSuspended(IClientContext ctxt, string messageId, bool suspended)
    {
      MessageCall("SetMessageSuspended", ctxt, new JsonObject { ["id"] = messageId, ["suspended"] = suspended });
    }

    public virtual bool IsMessageSuspended(IClientContext ctxt, string messageId)
    {
      // Reading this one flag costs a full FindMessage request, including its id check.
      return FindMessageById(ctxt, messageId).IsSuspended();
    }

    public virtual MessageStatusEnum GetMessageStatus(IClientContext ctxt, string messageId)
    {
      return EnumHelper.ValueOfMessageStatus((string)MessageCall("GetMessageStatus", ctxt,
        new JsonObject { ["id"] = messageId })["status"]);
    }

    public virtual void DeleteMessage(IClientContext ctxt, string messageId)
    {
      MessageCall("DeleteMessage", ctxt, new JsonObject { ["id"] = messageId });
    }

    public virtual void TransitionMessagesStage(IClientContext ctxt, SpcfList<string> messageIds, int newStage)
    {
      // The ids go as a JSON array in list order, and all of them move to the same stage in one
      // request.
      MessageCall("TransitionMessagesStage", ctxt, new JsonObject
      {
        ["ids"] = new JsonArray(messageIds.Select(id => (JsonNode)id).ToArray()), ["stage"] = newStage,
      });
    }

    /// <summary>Replaces stored messages: Ack for a known id, Nak otherwise, in the bundle's order.</summary>
    public virtual SpcfList<IMessageResponse> UpdateMessages(IClientContext ctxt, IBundle messageBundle)
    {
      JsonArray messages = new JsonArray();
      foreach (ISendableMessage message in messageBundle.MessageList)
      {
        // Directives set for the message in the bundle take precedence; without them, the
        // message's own directives are sent.
        messages.Add(MessageToJson(message, messageBundle.GetDirectivesForMessage(message) ?? message.DeliveryDirectives));
      }
      Dictionary<string, IMessageResponse> responses = new Dictionary<string, IMessageResponse>();
      // Responses are collected by key from the answer, then InBundleOrder lines them up with the
      // bundle's messages.
      AddResponses(responses, MessageCall("UpdateMessages", ctxt, new JsonObject { ["messages"] = messages }));
      return InBundleOrder(messageBundle, responses);
    }

    //--------------------------------------------------------------------------
    // The wire

    protected virtual JsonObject ChannelCall(string op, IClientContext ctxt, JsonObject args)
    {
      // The URL is built from mConfig on every call, and everything else is left to Call.
      return Call(OipClientUtil.GenerateChannelManagerUrl(mConfig), op, ctxt, args);
    }

    protected virtual JsonObject MessageCall(string op, IClientContext ctxt, JsonObject args)
    {
      return Call(OipClientUtil.GenerateMessageManagerUrl(mConfig), op, ctxt, args);
    }

    protected static JsonObject ChannelToJson(IMessageChannel channel)
    {
      IChannelConfig config = channel.ChannelConfig;
      JsonObject json = new JsonObject
      {
        ["name"] = channel.ChannelName, ["type"] = config.Type.ToString(), ["description"] = config.ChannelDescription,
        ["defaultTtl"] = config.DefaultTimeToLive, ["defaultPriority"] = config.DefaultPriority.ToString(),
        ["defaultStage"] = config.DefaultStage,
      };
      // The two casts are independent, so a config implementing both interfaces gets both sets of
      // fields.
      IBroadcastChannelConfig broadcast = config as IBroadcastChannelConfig;
      if (broadcast != null)
      {
        json["pollingFrequency"] = broadcast.PollingFrequency;
        // Each related product becomes an object with a name and a version.
        json["products"] = new JsonArray(broadcast.RelatedProductList.Select(product => (JsonNode)new JsonObject
        {
          ["name"] = product.ProductName, ["version"] = product.ProductVersion,
        }).ToArray());
      }
      IRoutedChannelConfig routed = config as IRoutedChannelConfig;
      if (routed != null)
      {
        // Destinations go as plain name strings.
        json["destinations"] = new JsonArray(routed.Destinations.Select(name => (JsonNode)(string)name).ToArray());
        json["notificationEnabled"] = routed.NotificationEnabled;
      }
      return json;
    }

    protected static IMessageChannel ChannelFromJson(JsonNode json)
    {
      ChannelConfigImpl config;
      // Any type that does not map to Broadcast is read as routed, and then destinations and
      // notificationEnabled must be present.
      if (EnumHelper.ValueOfChannelType((string)json["type"]) == ChannelTypeEnum.Broadcast)
      {
        BroadcastChannelConfigImpl broadcast = new BroadcastChannelConfigImpl();
        broadcast.PollingFrequency = (long)json["pollingFrequency"];
        foreach (JsonNode product in json["products"].AsArray())
        {
          broadcast.RelatedProductList.Add(new SimpleProduct((string)product["name"], (string)product["version"]));
        }
        config = broadcast;
      }
      else
      {
        RoutedChannelConfigImpl routed = new RoutedChannelConfigImpl();
        // Each destination is read as a plain string, the form ChannelToJson writes.
        foreach (JsonNode destination in json["destinations"].AsArray())
        {
          routed.AddDestination((string)destination);
        }
        routed.NotificationEnabled = (bool)json["notificationEnabled"];
        config = routed;
      }
      // Fields common to both kinds are set after the kind-specific ones, on whichever config was
      // built.
      config.ChannelDescription = (string)json["description"];
      config.DefaultTimeToLive = (int)json["defaultTtl"];
      config.DefaultPriority = EnumHelper.ValueOfPriority((string)json["defaultPriority"]);
      config.DefaultStage = (int)json["defaultStage"];
      // The channel name is read from the top level of the object, not from its config fields.
      return new MessageChannelImpl { ChannelName = (string)json["name"], ChannelConfig = config };
    }
  }
}
