/*
 * Builds and holds one client session. Initialize takes the given configuration or a default one,
 * may change the global log level, keeps a copy of the configuration, reads the customer id, makes
 * a new broker id and creates the message and transfer brokers. IsInitialized and every property
 * only read these fields. DeInitialize waits on the message broker's async calls and then clears
 * all of them, so afterwards the properties return null.
 */
using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Foundations.Primary.Logging;
using Intuit.Spc.Oip.Messaging.Client.Core.Transfer;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Impl;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Util;


namespace Intuit.Spc.Oip.Messaging.Client.Protocol
{
  /// <summary>
  /// The client's entry point, created by OipFactory.CreateOipBroker(): holds a copy of the configuration
  /// and the message, privileged and transfer brokers.
  /// </summary>
  public class OipBrokerImpl : IOipBroker
  {
    protected ISpcfConfiguration mConfig;
    protected string mCustomerId;
    protected string mBrokerId;
    protected PrivMessageBrokerImpl mMessageBroker;
    protected ITransferBroker mTransferBroker;

    public OipBrokerImpl()
    {
    }

    /// <summary>Initializes from the configuration, or DefaultOipSpcfConfiguration when it is null.</summary>
    public virtual void Initialize(ISpcfConfiguration configuration)
    {
      ISpcfConfiguration config = configuration ?? new DefaultOipSpcfConfiguration();
      if (config.ContainsKey(DynamicConfigKeys.LOG_LEVEL_OVERRIDE))
      {
        // A value that EnumHelper does not map to a level gives null and leaves the current level
        // as it is. A mapped level is set on SpcfLogManager itself, not on this broker.
        SpcfLevel level = EnumHelper.ValueOfSpcfLevel(config.GetString(DynamicConfigKeys.LOG_LEVEL_OVERRIDE));
        if (level != null)
        {
          SpcfLogManager.Level = level;
        }
      }
      mConfig = config.Copy;
      mCustomerId = mConfig.GetString(OipConfigKeys.CUSTOMER_ID);
      // A fresh id is generated on every Initialize call.
      mBrokerId = StringUtil.FormatInternalId(StringUtil.GenerateInternalId());
      mMessageBroker = new PrivMessageBrokerImpl(mConfig);
      mTransferBroker = new TransferBrokerImpl();
    }

    public virtual bool IsInitialized()
    {
      return mConfig != null;
    }

    public virtual void DeInitialize()
    {
      // Before Initialize or after DeInitialize, mConfig is null, so the timeout is 0 and there is
      // no message broker to wait on.
      DeInitialize(mConfig == null ? 0 : mConfig.GetInt(OipConfigKeys.TIMEOUT_MILLIS));
    }

    /// <summary>Waits up to timeoutMillis for the async calls still running, then drops the state.</summary>
    public virtual void DeInitialize(int timeoutMillis)
    {
      if (mMessageBroker != null)
      {
        mMessageBroker.WaitForAsyncCalls(timeoutMillis);
      }
      // The fields are cleared once the wait returns, which turns IsInitialized false.
      mConfig = null;
      mCustomerId = null;
      mBrokerId = null;
      mMessageBroker = null;
      mTransferBroker = null;
    }

    public virtual string CustomerId
    {
      get { return mCustomerId; }
    }

    public virtual string BrokerId
    {
      get { return mBrokerId; }
    }

    public virtual IMessageBroker MessageBroker
    {
      get { return mMessageBroker; }
    }

    public virtual IPrivMessageBroker PrivMessageBroker
    {
      // This is the same object as MessageBroker, seen through its privileged interface.
      get { return mMessageBroker; }
    }

    public virtual ITransferBroker TransferBroker
    {
      get { return mTransferBroker; }
    }

    public virtual ISpcfImmutableConfiguration Configuration
    {
      get { return mConfig; }
    }
  }
}
