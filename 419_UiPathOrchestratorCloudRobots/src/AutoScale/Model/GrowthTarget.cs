/*
 * Decides whether a cloud pool should grow, shrink or stay level, and by how much, from the
 * pending and running jobs of each runtime in a template. The static factory builds the target and
 * sizes the workload per runtime. Only when the result is Grow does it go on to compute
 * per-runtime growth. The private dictionaries filled by these two steps are later read by
 * EnforceLicenses, so that method gives a meaningful answer only on a target returned by the
 * factory. GrowthRuntimes accumulates, as combined flags, each runtime type whose workload needs
 * more machines than the initial count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Orchestrator.Core.AutoScale;

namespace UiPath.Orchestrator.CloudRobots.AutoScale.Model
{
    /// <summary>
    /// New class to decide the numbers of machines based on the new logic
    /// </summary>
    public class GrowthTarget
    {
        /// <summary>
        /// Filled only for runtimes whose workload needs more machines than the initial count;
        /// ComputeGrowth reads it to size the growth per runtime.
        /// </summary>
        private readonly Dictionary<GrowthRuntimes, int> _maxMachinesForWorkloadPerRuntime;

        /// <summary>
        /// Filled only for Grow targets; EnforceLicenses skips any runtime without a positive entry
        /// here.
        /// </summary>
        private readonly Dictionary<GrowthRuntimes, int> _maxGrowthPerRuntime;

        private readonly TemplateInfo _templateInfo;

        private GrowthTarget(TemplateInfo templateInfo, int intialCount)
        {
            _templateInfo = templateInfo;

            _maxMachinesForWorkloadPerRuntime = new Dictionary<GrowthRuntimes, int>();
            _maxGrowthPerRuntime = new Dictionary<GrowthRuntimes, int>();

            InitialMachinesCount = intialCount;
        }

        /// <summary>
        /// Gets the InitialMachinesCount.
        /// </summary>
        public int InitialMachinesCount { get; }

        /// <summary>
        /// Gets the DesiredMachinesCount.
        /// </summary>
        public int DesiredMachinesCount { get; private set; }

        /// <summary>
        /// Gets the MaxGrowth.
        /// </summary>
        public int MaxGrowth { get; private set; }

        /// <summary>
        /// Gets the GrowthRuntimes.
        /// </summary>
        public GrowthRuntimes GrowthRuntimes { get; private set; }

        /// <summary>
        /// Level: the number of machines is the same as the desired one
        /// Grow: the number of machines is lower than desired 
        /// Shrink: the number of machines is higher than desired
        /// </summary>
        public GrowOrShrink GrowOrShrink { get; private set; }

        /// <summary>
        /// Return the growth target
        /// </summary>
        public static GrowthTarget GetGrowthTarget(TemplateInfo templateInfo, int intialCount)
        {
            var target = new GrowthTarget(templateInfo, intialCount);
            // The workload step sets GrowOrShrink, which decides whether growth is computed at
            // all; for Shrink or Level, MaxGrowth stays 0 and the growth map stays empty.
            target.ComputeWorkloadSizes();

            if (target.GrowOrShrink == GrowOrShrink.Grow)
            {
                target.ComputeGrowth();
            }

            return target;
        }

        public override string ToString()
        {
            // Produces text such as Grow:Unattended:2->5, with the initial count before the arrow
            // and the desired count after it.
            return $"{GrowOrShrink}:{GrowthRuntimes}:{InitialMachinesCount}->{DesiredMachinesCount}";
        }

        /// <summary>
        /// Check if the number of machines based on workload is enough
        /// </summary>
        /// <param name="desiredGrowth">The desired growth</param>
        /// <param name="usageStats">The tenant license usage stats from the database.</param>
        public int EnforceLicenses(int desiredGrowth, TenantLicenseUsageStats usageStats)
        {
            var result = 0;
            var templateRuntimes = _templateInfo.GetRuntimes();

            // device robots are not licensed
            if (templateRuntimes.Any(r => (r.RuntimeType == GrowthRuntimes.AutomationCloud || r.RuntimeType == GrowthRuntimes.AutomationCloudTestAutomation) && r.Slots > 0))
            {
                // If any AutomationCloud or AutomationCloudTestAutomation runtime has slots, the
                // full desired growth is returned without checking licenses for the template's
                // other runtimes.
                return desiredGrowth;
            }

            foreach (var runtime in templateRuntimes)
            {
                if (_maxGrowthPerRuntime.TryGetValue(runtime.RuntimeType, out var privateGrowth) && privateGrowth > 0)
                {
                    var availableLicenses = runtime.RuntimeType switch
                    {
                        GrowthRuntimes.Unattended => usageStats.Unattended.Available,
                        GrowthRuntimes.NonProduction => usageStats.NonProduction.Available,
                        GrowthRuntimes.Headless => usageStats.Headless.Available,
                        GrowthRuntimes.TestAutomation => usageStats.TestAutomation.Available,
                        _ => 0,
                    };

                    // Integer division: 7 available licenses with 2 slots per machine license 3
                    // machines.
                    var availableLicensesPerRuntime = availableLicenses / runtime.Slots;

                    if (availableLicensesPerRuntime > int.MaxValue)
                    {
                        throw new OverflowException();
                    }

                    // The result is the largest per-runtime licensed growth, each capped at
                    // desiredGrowth. For example, desired 5 with Unattended allowing 3 and
                    // Headless allowing 6 gives max(3, 5) = 5. If no runtime has a positive growth
                    // entry, the result stays 0.
                    result = Math.Max(result, Math.Min(desiredGrowth, (int)availableLicensesPerRuntime));
                }
            }

            return result;
        }

        /// <summary>
        /// Compute the maximum workload size for each runtime
        /// </summary>
        private void ComputeWorkloadSizes()
        {
            // An inactive template version always shrinks to zero machines, and no runtime is
            // sized or added to GrowthRuntimes.
            if (!_templateInfo.IsTemplateVersionActive)
            {
                this.GrowOrShrink = GrowOrShrink.Shrink;
                DesiredMachinesCount = 0;
                return;
            }

            foreach (var runtime in _templateInfo.GetRuntimes())
            {
                var maxWorkloadMachines = this.GetMaxMachinesForWorkloadForRuntime(runtime.Slots, runtime.PendingJobsCount, runtime.RunningJobsCount);

                if (maxWorkloadMachines > InitialMachinesCount)
                {
                    GrowthRuntimes |= runtime.RuntimeType;
                    // Add throws ArgumentException if two runtimes of the same type both exceed
                    // the initial count.
                    this._maxMachinesForWorkloadPerRuntime.Add(runtime.RuntimeType, maxWorkloadMachines);
                }

                // The desired count is the maximum need over all runtimes, including those not
                // above the initial count, starting from 0.
                DesiredMachinesCount = Math.Max(maxWorkloadMachines, DesiredMachinesCount);
            }

            if (DesiredMachinesCount > InitialMachinesCount)
            {
                this.GrowOrShrink = GrowOrShrink.Grow;
            }
            else if (DesiredMachinesCount < InitialMachinesCount)
            {
                this.GrowOrShrink = GrowOrShrink.Shrink;
            }
            else
            {
                this.GrowOrShrink = GrowOrShrink.Level;
            }
        }

        /// <summary>
        /// Compute the machine growth for each runtime
        /// </summary>
        private void ComputeGrowth()
        {
            this.MaxGrowth = 0;

            foreach (var runtime in _templateInfo.GetRuntimes())
            {
                if (this._maxMachinesForWorkloadPerRuntime.TryGetValue(runtime.RuntimeType, out var maxMachinesforworkload))
                {
                    if (maxMachinesforworkload > InitialMachinesCount)
                    {
                        // Only the gap above the initial count is scaled, then rounded up to at
                        // least 1. For example, need 10 and initial 4 with factor 0.5 gives
                        // ceil(3) = 3, while factor 0.1 gives ceil(0.6) = 1.
                        var machinesToAdd = Math.Max(1, (int)Math.Ceiling((maxMachinesforworkload - InitialMachinesCount) * _templateInfo.AllocationScaleFactor));

                        this._maxGrowthPerRuntime.Add(runtime.RuntimeType, machinesToAdd);
                        this.MaxGrowth = Math.Max(this.MaxGrowth, machinesToAdd);
                    }
                }
            }
        }

        private int GetMaxMachinesForWorkloadForRuntime(int runtimeSlots, int pendingJobsCount, int runningJobsCount)
        {
            // A runtime with no slots needs no machines; returning here also keeps the division
            // below from dividing by zero.
            if (runtimeSlots == 0)
            {
                return 0;
            }

            if ((runningJobsCount + pendingJobsCount) == 0)
            {
                // With no jobs at all, only the configured minimum number of available machines is
                // needed.
                return _templateInfo.MinMachinesAvailable;
            }

            // Ceiling division of jobs by slots: 5 jobs on 2 slots gives (4 / 2) + 1 = 3 machines.
            // With a minimum of 1 available machine, 4 are returned.
            var currentWorkload = ((runningJobsCount + pendingJobsCount - 1) / runtimeSlots) + 1;

            return currentWorkload + _templateInfo.MinMachinesAvailable;
        }
    }
}
