/*
 * Shared scope names for Orchestrator areas and a default timeout, all static readonly fields of
 * an internal class.
 */
using System;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Holds Orchestrator related constants.
    /// </summary>
    internal static class OrchestratorConstants
    {
        internal static readonly string OrchestratorScopeName = "orchestrator";
        internal static readonly string AssetsScopeName = "assets";
        internal static readonly string BucketsScopeName = "buckets";
        internal static readonly string ProcessesScopeName = "processes";
        internal static readonly string QueuesScopeName = "queues";

        /// <summary>
        /// Five minutes in milliseconds: 5 × 60 × 1000 = 300000, cast to int.
        /// </summary>
        internal static readonly int DefaultOrchestratorTimeout = (int)TimeSpan.FromMinutes(5).TotalMilliseconds;
    }

}
