using System.Activities;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Serializer
{
    public static class ActivityBuilderExtensions
    {
        /// <summary>
        /// The builder that the serializer saves for a loaded workflow: its signature, settings and view
        /// state, with its implementation as the body.
        /// </summary>
        public static ActivityBuilder CreateActivityBuilderFrom(this DynamicActivity workflow)
            => workflow.WrapInsideActivityBuilder(workflow.Implementation?.Invoke());
    }
}
