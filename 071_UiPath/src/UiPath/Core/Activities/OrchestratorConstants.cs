/*
 * Holds fixed names for the Orchestrator scope and its assets, buckets, processes and queues
 * sub-scopes, plus the default Orchestrator timeout in milliseconds.
 */
namespace UiPath.Core.Activities
{
    internal static class OrchestratorConstants
    {
        internal static readonly string OrchestratorScopeName = "orchestrator";
        internal static readonly string AssetsScopeName = "assets";
        internal static readonly string BucketsScopeName = "buckets";
        internal static readonly string ProcessesScopeName = "processes";
        internal static readonly string QueuesScopeName = "queues";
        internal static readonly int DefaultOrchestratorTimeout = 300000; // 5 minutes
    }
}
