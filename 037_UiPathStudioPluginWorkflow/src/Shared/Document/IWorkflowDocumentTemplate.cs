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

        /// <summary>The template's id among the templates of its factory.</summary>
        string UniqueId { get; }

        /// <summary>The path the new document is written to.</summary>
        string Destination { get; }
        IReadOnlyCollection<OutputType> SupportedProjectTypes { get; }
    }
}
