/*
 * Exercises the broker against a server that TestServer sets up. The tests cover initialization
 * and teardown, the defaults used when no configuration is given, and channel and destination
 * administration through the privileged broker. They also check the network error when no server
 * answers on the port. Each test builds its own broker from OipFactory, and the channel and
 * destination tests take fresh names from TestServer.NewName so that they don't collide with each
 * other on the same server. The client context mCtxt is passed to every privileged call.
 */
using Intuit.Spc.Foundations.Primary.Logging;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Factory;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Impl;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;
using Xunit;

namespace OipClient.Tests
{
  public class BrokerTests
  {
    /// <summary>
    /// xUnit creates a new instance of the class for each test, so each test gets its own context.
    /// </summary>
    private readonly IClientContext mCtxt = new SimpleClientContext();

    [Fact]
    public void BrokerInitializesFromACopyOfItsConfigurationAndReachesTheServer()
    {
      DefaultOipSpcfConfiguration config = TestServer.Config();
      config.SetEntry(OipConfigKeys.CUSTOMER_ID, "customer-7");
      IOipBroker broker = OipFactory.CreateOipBroker();
      broker.Initialize(config);
      // Changing the caller's configuration after Initialize must not reach the broker: the
      // assertions below still expect "customer-7", both from CustomerId and from the broker's own
      // Configuration.
      config.SetEntry(OipConfigKeys.CUSTOMER_ID, "changed");
      Assert.True(broker.IsInitialized());
      Assert.Equal("customer-7", broker.CustomerId);
      Assert.Equal("customer-7", broker.Configuration.GetString(OipConfigKeys.CUSTOMER_ID));
      // The broker id must be digits grouped four, three, four, three, with dashes between the
      // groups.
      Assert.Matches(@"^\d{4}-\d{3}-\d{4}-\d{3}$", broker.BrokerId);
      // The plain and privileged views are the same object, so either view can be used for the
      // same broker.
      Assert.Same(broker.MessageBroker, broker.PrivMessageBroker);
      Assert.True(broker.MessageBroker.CanConnect());
      Assert.True(broker.MessageBroker.IsPrivilegedSupported());
      Assert.Equal("OIP stand-in 1.0", broker.MessageBroker.LoadServerInfo().GetItem("ServerVersion"));
      broker.DeInitialize(1000);
      // After DeInitialize the broker reports itself uninitialized and MessageBroker is null, so
      // any reference to the message broker a caller kept from before is not renewed.
      Assert.False(broker.IsInitialized());
      Assert.Null(broker.MessageBroker);
    }

    [Fact]
    public void NullConfigurationGivesTheDefaultsAndTheLogLevelOverrideApplies()
    {
      IOipBroker broker = OipFactory.CreateOipBroker();
      // A null configuration falls back to the built-in defaults: customer id "oip_def" and secure
      // communication required.
      broker.Initialize(null);
      Assert.Equal("oip_def", broker.CustomerId);
      Assert.True(broker.Configuration.GetBoolean(OipConfigKeys.REQUIRE_SECURE_COMM));

      DefaultOipSpcfConfiguration config = TestServer.Config();
      config.SetEntry(DynamicConfigKeys.LOG_LEVEL_OVERRIDE, "Error");
      // Initializing the same broker again with a log-level override changes the process-wide
      // SpcfLogManager.Level. The next line sets it to Warn so the Error level does not leak into
      // other tests.
      broker.Initialize(config);
      Assert.Same(SpcfLevel.Error, SpcfLogManager.Level);
      SpcfLogManager.Level = SpcfLevel.Warn;
    }

    [Fact]
    public void BroadcastChannelIsCreatedReadUpdatedDisabledAndDeleted()
    {
      IPrivMessageBroker priv = TestServer.NewBroker().PrivMessageBroker;
      IMessageChannel channel = OipFactory.CreateMessageChannel();
      channel.ChannelName = TestServer.NewName();
      IBroadcastChannelConfig config = OipFactory.CreateBroadcastChannelConfig();
      config.DefaultPriority = PriorityEnum.High;
      config.PollingFrequency = 300;
      config.RelatedProductList.Add(new SimpleProduct("Books", "2026"));
      channel.ChannelConfig = config;
      priv.CreateChannel(mCtxt, channel);
      // Creating a channel whose name already exists is refused with OipClientException.
      Assert.Throws<OipClientException>(() => priv.CreateChannel(mCtxt, channel));

      // The cast to the broadcast interface only works if the server returns a broadcast config
      // for this channel. Priority, polling frequency and the product list must all come back as
      // they were sent.
      IBroadcastChannelConfig read = (IBroadcastChannelConfig)priv.GetChannel(mCtxt, channel.ChannelName).ChannelConfig;
      Assert.Equal(PriorityEnum.High, read.DefaultPriority);
      Assert.Equal(300, read.PollingFrequency);
      Assert.Equal("2026", read.RelatedProductList[0].ProductVersion);

      // The config object is still attached to channel, so changing it here and calling
      // UpdateChannel sends the new description.
      config.ChannelDescription = "updated";
      priv.UpdateChannel(mCtxt, channel);
      Assert.Equal("updated", priv.GetChannel(mCtxt, channel.ChannelName).ChannelConfig.ChannelDescription);
      // A newly created channel starts Enabled.
      Assert.Equal(ChannelStateEnum.Enabled, priv.GetChannelState(mCtxt, channel.ChannelName));
      priv.SetChannelState(mCtxt, channel.ChannelName, ChannelStateEnum.Disabled);
      Assert.Equal(ChannelStateEnum.Disabled, priv.GetChannelState(mCtxt, channel.ChannelName));

      priv.DeleteChannel(mCtxt, channel.ChannelName);
      OipClientException e = Assert.Throws<OipClientException>(() => priv.GetChannel(mCtxt, channel.ChannelName));
      // After a delete, a lookup fails with the message "Channel not found", and CauseDetails
      // carries the missing channel's name.
      Assert.Equal("Channel not found", e.Message);
      Assert.Contains(channel.ChannelName, e.CauseDetails);
    }

    [Fact]
    public void RoutedChannelKeepsItsDestinationsAndADestinationIsStored()
    {
      IPrivMessageBroker priv = TestServer.NewBroker().PrivMessageBroker;
      IDeliveryDestination destination = OipFactory.CreateWSDeliveryDestination();
      destination.DestinationName = TestServer.NewName();
      destination.Description = "front desk";
      destination.EndpointUri = "http://desk.test/oip";
      // UpdateDestination stores a destination that did not exist before; no separate create call
      // is made.
      priv.UpdateDestination(mCtxt, destination);
      IDeliveryDestination read = priv.GetDestination(mCtxt, destination.DestinationName);
      Assert.Equal("front desk", read.Description);
      Assert.Equal("http://desk.test/oip", read.EndpointUri);
      // Looking up a destination name that was never stored throws rather than returning null.
      Assert.Throws<OipClientException>(() => priv.GetDestination(mCtxt, TestServer.NewName()));

      IMessageChannel channel = OipFactory.CreateMessageChannel();
      channel.ChannelName = TestServer.NewName();
      IRoutedChannelConfig config = OipFactory.CreateRoutedChannelConfig();
      config.AddDestination(destination.DestinationName);
      config.NotificationEnabled = true;
      channel.ChannelConfig = config;
      priv.CreateChannel(mCtxt, channel);
      IRoutedChannelConfig readConfig = (IRoutedChannelConfig)priv.GetChannel(mCtxt, channel.ChannelName).ChannelConfig;
      Assert.Equal(ChannelTypeEnum.Routed, readConfig.Type);
      // Destinations holds the names given to AddDestination, compared here as an object array.
      Assert.Equal(new object[] { destination.DestinationName }, readConfig.Destinations);
      Assert.True(readConfig.NotificationEnabled);
    }

    [Fact]
    public void NoServerListeningIsANetworkError()
    {
      IOipBroker broker = OipFactory.CreateOipBroker();
      // The broker is pointed at a local port from TestServer.FreePort, where the test expects no
      // server to be listening.
      broker.Initialize(TestServer.Config("127.0.0.1:" + TestServer.FreePort()));
      // CanConnect reports failure as false, while AssertCanConnect and ordinary privileged calls
      // raise NetworkCommunicationException.
      Assert.False(broker.MessageBroker.CanConnect(2000));
      Assert.Throws<NetworkCommunicationException>(() => broker.MessageBroker.AssertCanConnect(2000));
      Assert.Throws<NetworkCommunicationException>(() => broker.PrivMessageBroker.GetChannel(mCtxt, "any"));
    }
  }
}
