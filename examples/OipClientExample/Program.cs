// The one short example: against the server at HOST:PORT (e.g. the stand-in, stubs/OipServer), create
// a broadcast channel, send two messages to it, get them back and print them.
using System;
using System.IO;
using System.Text;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Factory;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Impl;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;

DefaultOipSpcfConfiguration config = new DefaultOipSpcfConfiguration();
// The first command-line argument, when given, is the server's host and port; without one the
// example uses port 8080 on the local machine.
config.SetEntry(OipConfigKeys.OIP_SERVER_HOST, args.Length > 0 ? args[0] : "127.0.0.1:8080");
config.SetBoolean(OipConfigKeys.REQUIRE_SECURE_COMM, false);
// The broker builds its message history with this path, here a folder named oip-example in the
// temp directory.
config.SetEntry(OipConfigKeys.PERSISTENCE_PATH, Path.Combine(Path.GetTempPath(), "oip-example"));

IOipBroker broker = OipFactory.CreateOipBroker();
broker.Initialize(config);
IClientContext ctxt = new SimpleClientContext();

// The name carries the UTC time as HHmmss, such as example-142530 at 14:25:30, so runs at
// different times of day get different channels.
string channelName = "example-" + DateTime.UtcNow.ToString("HHmmss");
IMessageChannel channel = OipFactory.CreateMessageChannel();
channel.ChannelName = channelName;
channel.ChannelConfig = OipFactory.CreateBroadcastChannelConfig();
channel.ChannelConfig.DefaultPriority = PriorityEnum.Medium;
// The channel is created through the privileged broker before any message names it.
broker.PrivMessageBroker.CreateChannel(ctxt, channel);
Console.WriteLine("Created broadcast channel " + channelName + " on broker " + broker.BrokerId);

IBundle bundle = OipFactory.CreateBundle();
foreach (string text in new[] { "Hello from the OIP client", "An urgent second message" })
{
  IPayload payload = OipFactory.CreatePayload();
  payload.PayloadBytes = Encoding.UTF8.GetBytes(text);
  payload.ContentType = "text/plain";
  ISendableMessage message = OipFactory.CreateSendableMessage(payload);
  message.DeliveryDirectives.Channel = channelName;
  // The first message, added while the bundle is still empty, gets Default priority, and the
  // second gets Critical.
  message.DeliveryDirectives.Priority = bundle.Size == 0 ? PriorityEnum.Default : PriorityEnum.Critical;
  // The message's own directives object is also passed as the bundle's directives for it.
  bundle.Add(message, message.DeliveryDirectives);
}
// Both messages name the same channel, so the broker makes a single SendMessages call for them.
SpcfList<IMessageResponse> responses = broker.MessageBroker.SendReceiveMessages(ctxt, bundle);
// A logging listener is made here only to report the responses through its NotifyComplete.
new SendMessagesLoggingListener(true).NotifyComplete(responses);

// Getting by name uses a limit of 0 and single-phase delivery, so the messages returned are also
// recorded in the broker's history.
IGetMessagesResponse received = broker.MessageBroker.GetMessages(ctxt, channelName);
Console.WriteLine("Got " + received.MessageCount + " messages, by priority:");
// Each payload is decoded back from UTF-8 and printed in the order MessagesByPriority gives.
foreach (IReceivedMessage message in received.MessagesByPriority)
{
  Console.WriteLine("  " + message.MessageId + "  " + message.DeliveryDescription.Priority + "  "
    + Encoding.UTF8.GetString(message.Payload.PayloadContent));
}
broker.DeInitialize();
