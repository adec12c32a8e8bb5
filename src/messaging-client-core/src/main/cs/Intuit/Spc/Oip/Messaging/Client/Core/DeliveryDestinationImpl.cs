/*
 * Holds a delivery destination's name, description and endpoint URI as plain settable properties.
 */
using Intuit.Spc.Oip.Messaging.Client.Externalapi;


namespace Intuit.Spc.Oip.Messaging.Client.Core
{
  public class DeliveryDestinationImpl : IDeliveryDestination
  {
    public DeliveryDestinationImpl()
    {
    }

    public virtual string DestinationName { get; set; }
    public virtual string Description { get; set; }
    public virtual string EndpointUri { get; set; }
  }
}
