/*
 * Error ids for resource name validation; nameof makes each value equal its own name, so Duplicate
 * is "Duplicate".
 */
namespace UiPath.Studio.Plugin.Workflow.Resources.ProjectResources
{
    public static class ResourceNamesValidationErrorIds
    {
        public const string Duplicate = nameof(Duplicate);
        public const string Empty = nameof(Empty);
        public const string Invalid = nameof(Invalid);
    }
}
