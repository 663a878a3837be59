using System.Collections.Generic;
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.Shared.Document
{
    /// <summary>
    /// The template of a workflow file whose content is given by code (a workflow saved as a file
    /// template, say): the document factory writes <see cref="TemplateData"/> as is. It is made by
    /// code, not picked by the user.
    /// </summary>
    public class ExtractAsFileTemplate : PromptableWorkflowTemplate
    {
        public ExtractAsFileTemplate(string uniqueIdString, string factoryId, WorkflowDocumentType type, string icon, string name,
            string description, IReadOnlyCollection<OutputType> supportedOutputTypes, TargetFramework targetFramework, string newTemplateTitle = null)
            : base(uniqueIdString, factoryId, type, icon, name, description, supportedOutputTypes, targetFramework, newTemplateTitle)
        {
        }

        /// <summary>The content of the new file.</summary>
        public string TemplateData { get; set; }

        public override bool IsUserSelectable => false;
    }
}
