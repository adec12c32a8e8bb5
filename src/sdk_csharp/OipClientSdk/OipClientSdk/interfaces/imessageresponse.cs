/*
 * Declares the reply for one message returned by send and update calls: source message id,
 * response type and detail text.
 */
using System;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IMessageResponse
    {
        /// <summary>
        /// Test helpers cover four of the five MessageResponseEnum values; Error has none.
        /// </summary>
        bool IsTypeACK();
        bool IsTypeNAK();
        bool IsTypeEXP();
        bool IsTypePENDING();
        String SourceMessageId { get; } 
        MessageResponseEnum Type { get; }
        String Detail { get; }
    }
}
