namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer
{
  using System;

  /// <summary>
  /// For transport settings configuration.
  /// </summary>
  public class DownloadProxy
  {
    // Different configuration setting can be used to configure the network that is used on the local system.
    // It is defaulted to using the network config with the platform.  "PRECONFIG"
    // Different options include using the preconfig setting, using no preconfigured setting (no proxy server), or overriding the setting with proxy name and port. "NO_PROXY",or "OVERRIDE"

    public const string NO_PROXY = "NO_PROXY";
    public const string OVERRIDE = "OVERRIDE";
    public const string PRECONFIG = "PRECONFIG";

    private string proxyUsage;
    private string proxyList;
    private string proxyBypassList;

    /// <summary>
    /// Matching is exact and case-sensitive; a null usage throws NullReferenceException. The lists
    /// are kept only for OVERRIDE. Any other usage leaves Usage null.
    /// </summary>
    public DownloadProxy(string usage, string list, string bypassList)
    {
      if (usage.Equals(DownloadProxy.OVERRIDE))
      {
        proxyUsage = DownloadProxy.OVERRIDE;
        proxyList = list;
        proxyBypassList = bypassList;
      }
      else if (usage.Equals(DownloadProxy.NO_PROXY))
      {
        proxyUsage = DownloadProxy.NO_PROXY;
      }
      else if (usage.Equals(DownloadProxy.PRECONFIG))
      {
        proxyUsage = DownloadProxy.PRECONFIG;
      }
    }

    public virtual string Usage
    {
      get
      {
        return proxyUsage;
      }
    }

    public virtual string ProxyList
    {
      get
      {
        return proxyList;
      }
    }

    public virtual string BypassList
    {
      get
      {
        return proxyBypassList;
      }
    }

  }
}
