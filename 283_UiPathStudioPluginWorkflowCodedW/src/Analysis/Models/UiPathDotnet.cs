/*
 * Defines three request/response pairs. Each request names a ProjectName and an array of
 * AssemblyPaths, and each response reports a Success flag with an ErrorMessage. The pairs share
 * the same field shapes but are distinct types, and only OpenUiPathProjectRequest is internal.
 */
namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    internal class OpenUiPathProjectRequest
    {
        public string ProjectName { get; set; }
        public string[] AssemblyPaths { get; set; }
    }

    public class OpenUiPathProjectResponse
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class AddMetadataReferenceRequest
    {
        public string ProjectName { get; set; }
        public string[] AssemblyPaths { get; set; }
    }

    public class AddMetadataReferenceResponse
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class RemoveMetadataReferenceRequest
    {
        public string ProjectName { get; set; }
        public string[] AssemblyPaths { get; set; }
    }

    public class RemoveMetadataReferenceResponse
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }
}
