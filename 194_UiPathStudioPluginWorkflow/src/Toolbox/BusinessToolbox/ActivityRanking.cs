/*
 * Plain data record tying an activity type to an associated card with a numeric rank; it has no
 * behavior.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.Toolbox.BusinessToolbox
{
    [ExcludeFromCodeCoverage]
    internal sealed class ActivityRanking
    {
        public String AssociatedCard { get; set; }
        public String ActivityType { get; set; }
        public Int32 Rank { get; set; }
    }
}
