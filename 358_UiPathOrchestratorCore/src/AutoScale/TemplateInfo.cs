using System.Collections.Generic;

namespace UiPath.Orchestrator.Core.AutoScale
{
    /// <summary>
    /// A cloud machine template as autoscaling sees it: its scaling settings and, per runtime, the
    /// slots of a machine and the jobs that wait or run.
    /// </summary>
    public class TemplateInfo
    {
        public bool IsTemplateVersionActive { get; set; }

        /// <summary>
        /// Machines kept on top of the workload (and when there is none).
        /// </summary>
        public int MinMachinesAvailable { get; set; }

        /// <summary>
        /// The share of the missing machines that one growth step adds.
        /// </summary>
        public double AllocationScaleFactor { get; set; }

        public List<TemplateRuntimeInfo> Runtimes { get; set; } = new List<TemplateRuntimeInfo>();

        public IEnumerable<TemplateRuntimeInfo> GetRuntimes() => Runtimes;
    }

    /// <summary>
    /// One runtime of a template: its slots per machine and its pending and running jobs.
    /// </summary>
    public class TemplateRuntimeInfo
    {
        public GrowthRuntimes RuntimeType { get; set; }

        public int Slots { get; set; }

        public int PendingJobsCount { get; set; }

        public int RunningJobsCount { get; set; }
    }
}
