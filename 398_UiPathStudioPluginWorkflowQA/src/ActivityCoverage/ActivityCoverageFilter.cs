/*
 * Bit flags choosing which coverage states, covered or uncovered, are shown.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage
{
    [Flags]
    public enum ActivityCoverageFilter
    {
        None = 0,
        Covered = 1,
        Uncovered = 2
    }
}
