using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;

namespace UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage
{
    /// <summary>
    /// The coverage marks among the designer's activity marks: Ghost (covered) and Seen (not covered), each with its
    /// hidden twin for when the coverage filter leaves it out.
    /// </summary>
    internal static class ActivityMarkTypeExtensions
    {
        public static bool IsActivityCoverage(this ActivityMarkType markType)
            => markType == ActivityMarkType.ActivityCoverage || markType.IsActivityCovered()
               || markType == ActivityMarkType.Seen || markType == ActivityMarkType.SeenHidden;

        public static bool IsActivityCovered(this ActivityMarkType markType)
            => markType == ActivityMarkType.Ghost || markType == ActivityMarkType.Hidden;
    }
}
