using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows
{
    /// <summary>An open coded workflow (or code) file: a document of C# source rather than a workflow.</summary>
    public interface ICodeDocument : IDocument
    {
    }
}
