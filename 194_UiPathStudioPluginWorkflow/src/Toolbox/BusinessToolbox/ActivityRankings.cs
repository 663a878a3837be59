/*
 * Plain data holder pairing a list of activity rankings with a display count; it carries no
 * behavior or validation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.Toolbox.BusinessToolbox
{
    [ExcludeFromCodeCoverage]
    internal sealed class ActivityRankings
    {
        public Int32 DisplayCount { get; set; }
        public List<ActivityRanking> Rankings { get; set; }
    }
}
