using System.Activities;

namespace UiPath.Shared.Contracts.Private
{
    /// <summary>
    /// A runtime contract for the executor's features that only the system activities may call;
    /// the same availability check as any runtime contract.
    /// </summary>
    internal class PrivateRuntimeContract : RuntimeContract
    {
        public PrivateRuntimeContract(ActivityContext context, string featureName) : base(context, featureName)
        {
        }
    }
}
