using System.Activities;
using UiPath.Api;
using UiPath.Robot.Activities.Api;

namespace UiPath.Shared.Contracts
{
    /// <summary>
    /// The robot's runtimes as the activity's context has them (as workflow extensions), and whether
    /// the executor offers the named feature (any executor when none is named).
    /// </summary>
    internal class RuntimeContract
    {
        public RuntimeContract(ActivityContext context, string featureName = null)
        {
            ExecutorRuntime = context?.GetExtension<IExecutorRuntime>();
            WorkflowRuntime = context?.GetExtension<IWorkflowRuntime>();
            FeatureName = featureName;
        }

        public IExecutorRuntime ExecutorRuntime { get; }

        public IWorkflowRuntime WorkflowRuntime { get; }

        public string FeatureName { get; }

        public bool IsSupported() =>
            ExecutorRuntime != null && (FeatureName == null || (ExecutorRuntime as IHasFeature)?.HasFeature(FeatureName) == true);
    }

    internal static class RuntimeContractExtensions
    {
        public static RuntimeContract RuntimeContract(this ActivityContext context, string featureName) =>
            new RuntimeContract(context, featureName);
    }
}
