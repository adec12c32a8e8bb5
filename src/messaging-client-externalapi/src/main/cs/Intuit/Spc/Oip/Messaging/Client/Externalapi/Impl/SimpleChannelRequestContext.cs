/*
 * Adds the channel request context interface to the plain key-value client context.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Impl
{

  public class SimpleChannelRequestContext : SimpleClientContext, IChannelRequestContext
  {
    public SimpleChannelRequestContext() 
    {
    }
  }
}
