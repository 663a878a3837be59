/*
 * Holds a shared metadata key for marking workspace workbook contexts.
 */
namespace UiPath.Studio.Plugin.Workflow.CommonScenarios.Models
{
    public static class ContextTypeMetadata
    {
        public const string IsWorkspaceWorkbookMetadata = "IsWorkspace";
    }
}
