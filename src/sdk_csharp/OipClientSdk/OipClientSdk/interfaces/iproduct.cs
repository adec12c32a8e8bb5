/*
 * Declares a product given by settable name and version strings; IBroadcastChannelConfig holds a
 * list of these.
 */
using System;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IProduct
    {
        String ProductName
        {
            get; set;
        }
        String ProductVersion
        {
            get; set;
        }
    }
}
