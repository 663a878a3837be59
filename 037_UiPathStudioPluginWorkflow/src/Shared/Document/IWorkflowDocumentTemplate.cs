using System.Collections.Generic;
using UiPath.Project.ProjectData;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.Document
{
    /// <summary>
    /// A document template with a name and the project output types it can be used with.
    /// </summary>
    public interface IWorkflowDocumentTemplate :
        IDocumentTemplate
    {
        string DocumentName { get; }
        IReadOnlyCollection<OutputType> SupportedProjectTypes { get; }
    }
}
