/*
 * Options passed along with a coordination subscription, holding one flag: IgnoreCurrentNode.
 */
namespace UiPath.Core.Coordination
{
    public class SubscriptionOptions
    {
        public bool IgnoreCurrentNode { get; set; }
    }
}
