/*
 * Declares a chain that collects rules and integer operations and renders itself as a string.
 */
namespace Intuit.Spc.Oip.Messaging.Client.Externalapi
{
    public interface ITargetingRuleChain
	{
        void AddRule(ITargetingRule rule);
        void AddOperation(int operation);
        new string ToString();
    }
}
