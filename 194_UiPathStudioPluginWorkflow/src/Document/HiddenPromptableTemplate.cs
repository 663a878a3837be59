/*
 * Defines a promptable workflow template that is never offered for the user to pick: it passes
 * every constructor argument unchanged to the base template and overrides only IsUserSelectable to
 * return false.
 */
using System.Collections.Generic;
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.Plugin.Workflow.Shared.Document;
using UiPath.Shared;


namespace UiPath.Studio.Plugin.Workflow.Document;

public sealed class HiddenPromptableTemplate : PromptableWorkflowTemplate
{

    public override bool IsUserSelectable => false;

    /// <summary>
    /// newTemplateTitle may be omitted, and then it reaches the base constructor as null.
    /// </summary>
    public HiddenPromptableTemplate(string id,
        string factoryId,
        WorkflowDocumentType wfDocumentType,
        string iconKey,
        string templateName,
        string templateDescription,
        IReadOnlyCollection<OutputType> supportedProjectTypes,
        TargetFramework targetFramework,
        string? newTemplateTitle = null
    ) : base(id, factoryId, wfDocumentType, iconKey, templateName, templateDescription, supportedProjectTypes, targetFramework, newTemplateTitle)
    {
    }
}
