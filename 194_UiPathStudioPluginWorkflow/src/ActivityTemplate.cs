using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.Document;

namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>
    /// The template of a workflow made from activities (extract as workflow): its file content is
    /// <see cref="TemplateData"/>, which the document factory writes as is. It is made by code, not
    /// picked by the user.
    /// </summary>
    public sealed class ActivityTemplate : PromptableWorkflowTemplate
    {
        private static readonly OutputType[] SupportedOutputTypes = { OutputType.Default, OutputType.Library, OutputType.Tests };

        /// <summary>
        /// A template whose icon and content are the plug-in's resource of that name.
        /// </summary>
        public ActivityTemplate(string uniqueIdString, string factoryId, string activityTemplateMember, string title, string description,
            TargetFramework targetFramework, string newTemplateTitle)
            : base(uniqueIdString, factoryId, WorkflowDocumentType.Workflow, activityTemplateMember, title, description, SupportedOutputTypes,
                targetFramework, newTemplateTitle)
        {
            TemplateData = Properties.Resources.ResourceManager.GetString(activityTemplateMember, Properties.Resources.Culture);
        }

        /// <summary>
        /// A copy of a template under another name; its content is given by the caller.
        /// </summary>
        public ActivityTemplate(string uniqueIdString, string factoryId, string iconKey, string templateName, string templateDescription,
            string newTemplateTitle)
            : base(uniqueIdString, factoryId, WorkflowDocumentType.Workflow, iconKey, templateName, templateDescription, SupportedOutputTypes,
                default, newTemplateTitle)
        {
        }

        /// <summary>The XAML of the new workflow.</summary>
        public string TemplateData { get; set; }

        public override bool IsUserSelectable => false;
    }
}
