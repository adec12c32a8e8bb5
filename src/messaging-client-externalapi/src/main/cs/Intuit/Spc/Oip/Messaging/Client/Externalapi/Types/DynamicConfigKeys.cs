/*
 * Holds the configuration key string for overriding the client log level.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Types
{
  public class DynamicConfigKeys
  {
    public const string LOG_LEVEL_OVERRIDE = "spc.oip.client.log_level_override";

    public DynamicConfigKeys()
    {
    }
  }
}
