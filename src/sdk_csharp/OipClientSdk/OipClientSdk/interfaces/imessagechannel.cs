/*
 * Declares a channel as a settable name paired with its settable channel configuration.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IMessageChannel
	{
        string ChannelName
        {
            get;
            set;
        }
        IChannelConfig ChannelConfig
        {
            get;
            set;
        }
    }
}
