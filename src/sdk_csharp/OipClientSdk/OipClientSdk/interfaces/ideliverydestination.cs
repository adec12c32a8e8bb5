/*
 * Declares a named delivery destination with a description and an endpoint URI, all of them
 * settable.
 */
using System;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IDeliveryDestination
    {
        String DestinationName
        {
            set; get;
        }
        String Description 
        {
            set; get;
        }
        String EndpointUri
        {
            set; get;
        }
    }
}
