/*
 * Declares message content: bytes written through the write-only PayloadBytes and read back
 * through PayloadContent, a content type, string properties with an ordered key list, and a check
 * against a maximum allowable size.
 */
using Intuit.Spc.Foundations.Portability.Collections;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IPayload
    {
        void SetProperty(string key, string propValue);
        byte[] PayloadBytes
        {
            set;
        }
        byte[] PayloadContent { get; }
        string ContentType
        {
            set; get;
        }
        SpcfMap<string, string> Properties { get;  }
        SpcfCollection<string> PropertyKeysOrdered { get;  }
        string GetProperty(string name);
        int MaxAllowableSize { get;  }
        bool ExceedsMaxAllowableSize();

    }
}
