/*
 * Declares a write-only targeting rule: an attribute with its type, a comparator string and a
 * value.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface ITargetingRule
    {
        void SetAttribute(string attribute, string attributeType);
        string Comparator
        {
            set;
        }
        object Value
        {
            set;
        }
    }
}
