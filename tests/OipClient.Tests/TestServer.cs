/*
 * Runs one in-process OIP server for the whole test run and gives the tests brokers, channels and
 * messages built against it. The server starts on the first read of Host, on a port found by
 * FreePort, and serves files from Folder, which the transfer tests write into directly. Config
 * points a broker at that host without secure communication and gives it a fresh persistence
 * folder unless one is passed, so two brokers share history only when a test passes the same path.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Factory;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Impl;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;
using OipServer;
using Xunit;

namespace OipClient.Tests
{
  /// <summary>The stand-in server, started in-process once on a free loopback port, and the helpers of the tests.</summary>
  public static class TestServer
  {
    public static readonly string Folder = Directory.CreateTempSubdirectory("oip-files").FullName;
    /// <summary>
    /// Lazy starts the server exactly once, thread-safely, on the first use of Host, even when
    /// several test classes reach it at the same time.
    /// </summary>
    private static readonly Lazy<int> sPort = new Lazy<int>(() =>
    {
      int port = FreePort();
      new OipStandInServer(port, Folder).Start();
      return port;
    });

    public static string Host
    {
      get { return "127.0.0.1:" + sPort.Value; }
    }

    public static int FreePort()
    {
      // Binding port 0 makes the OS choose a free loopback port, which is read back and then
      // released for the server to bind.
      TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      int port = ((IPEndPoint)probe.LocalEndpoint).Port;
      probe.Stop();
      return port;
    }

    public static DefaultOipSpcfConfiguration Config(string host = null, string persistencePath = null)
    {
      DefaultOipSpcfConfiguration config = new DefaultOipSpcfConfiguration();
      config.SetEntry(OipConfigKeys.OIP_SERVER_HOST, host ?? Host);
      config.SetBoolean(OipConfigKeys.REQUIRE_SECURE_COMM, false);
      config.SetEntry(OipConfigKeys.PERSISTENCE_PATH, persistencePath ?? Directory.CreateTempSubdirectory("oip-history").FullName);
      config.SetEntry(OipConfigKeys.TIMEOUT_MILLIS, 10000);
      config.SetEntry(OipConfigKeys.ASYNC_THREAD_DELAY, 50);
      return config;
    }

    public static IOipBroker NewBroker(string persistencePath = null)
    {
      IOipBroker broker = OipFactory.CreateOipBroker();
      broker.Initialize(Config(null, persistencePath));
      return broker;
    }

    public static string NewName()
    {
      // "t-" plus the first 12 hex digits of a new GUID gives a 14-character name, used for both
      // channels and served files.
      return "t-" + Guid.NewGuid().ToString("N").Substring(0, 12);
    }

    /// <summary>Creates a broadcast channel of that default priority, time to live (s) and stage.</summary>
    public static string NewChannel(IOipBroker broker, PriorityEnum priority = PriorityEnum.Medium, int ttl = 0, int stage = 0)
    {
      IMessageChannel channel = OipFactory.CreateMessageChannel();
      channel.ChannelName = NewName();
      channel.ChannelConfig = OipFactory.CreateBroadcastChannelConfig();
      channel.ChannelConfig.DefaultPriority = priority;
      channel.ChannelConfig.DefaultTimeToLive = ttl;
      channel.ChannelConfig.DefaultStage = stage;
      broker.PrivMessageBroker.CreateChannel(new SimpleClientContext(), channel);
      return channel.ChannelName;
    }

    public static ISendableMessage Message(string channel, string text, PriorityEnum priority = PriorityEnum.Default)
    {
      IPayload payload = OipFactory.CreatePayload();
      payload.PayloadBytes = Encoding.UTF8.GetBytes(text);
      ISendableMessage message = OipFactory.CreateSendableMessage(payload);
      message.DeliveryDirectives.Channel = channel;
      // Default priority leaves the choice to the channel's default, as the messaging tests
      // expect.
      message.DeliveryDirectives.Priority = priority;
      return message;
    }

    public static IMessageResponse Send(IOipBroker broker, ISendableMessage message)
    {
      return broker.MessageBroker.SendReceiveMessage(new SimpleClientContext(), message, message.DeliveryDirectives);
    }

    public static string Text(IMessage message)
    {
      // Decodes the received payload as UTF-8, the encoding Message uses.
      return Encoding.UTF8.GetString(message.Payload.PayloadContent);
    }

    public static void WaitUntil(Func<bool> condition)
    {
      // Polls every 20 ms for up to 15 s and fails the test through an assertion if the condition
      // is still false by then.
      DateTime deadline = DateTime.UtcNow.AddSeconds(15);
      while (!condition())
      {
        Assert.True(DateTime.UtcNow < deadline, "timed out waiting");
        Thread.Sleep(20);
      }
    }
  }
}
