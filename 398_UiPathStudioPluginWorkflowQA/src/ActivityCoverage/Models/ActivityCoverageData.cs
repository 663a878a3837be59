/*
 * Pairs an execution trail with the start document path of the run that produced it. This pair is
 * the payload of the coverage trail-added event.
 */
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Models
{
    internal class ActivityCoverageData
    {
        public string TestCasePath { get; set; }

        public ActivityExecutionTrail ExecutionTrail { get; set; }

        public ActivityCoverageData(ActivityExecutionTrail executionTrail, string testCasePath)
        {
            ExecutionTrail = executionTrail;
            TestCasePath = testCasePath;
        }
    }
}
