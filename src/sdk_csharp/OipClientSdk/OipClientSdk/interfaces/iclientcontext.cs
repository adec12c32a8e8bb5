/*
 * Declares a string key-value store in which each value also carries a type string, with all keys
 * listed by KeyList.
 */
using Intuit.Spc.Foundations.Portability.Collections;

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface IClientContext
	{
        void Set(string key, string val, string valType);
        string Get(string key);
        string GetValueType(string key);
        SpcfCollection<string> KeyList();
    }
}
