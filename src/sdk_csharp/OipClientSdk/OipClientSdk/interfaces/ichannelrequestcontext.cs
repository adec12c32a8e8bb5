/*
 * An IClientContext subtype that adds no members of its own.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IChannelRequestContext : IClientContext
    {
    }
}
