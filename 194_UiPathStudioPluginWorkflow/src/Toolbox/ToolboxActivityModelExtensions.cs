/*
 * Treats an activity as modern or classic only when exactly one of its two flags is set. With both
 * flags set, or neither, both checks return false.
 */
using UiPath.Studio.Plugin.Workflow.LocalizationResources;


namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    internal static class ToolboxActivityModelExtensions
    {
        public static bool IsConsideredModern(this ActivityModel model)
        {
            return model.IsModern && !model.IsClassic;
        }

        public static bool IsConsideredClassic(this ActivityModel model) => model.IsClassic && !model.IsModern;
    }
}
