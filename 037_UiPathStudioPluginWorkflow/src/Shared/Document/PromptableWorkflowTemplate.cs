using System;
using System.Collections.Generic;
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Shared;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.Document
{
    /// <summary>
    /// A template of a new workflow file that asks the user for the file's name and folder first
    /// (through an <see cref="IWorkflowTemplatePrompt"/>): the answers are left in
    /// <see cref="DocumentName"/>, <see cref="Destination"/> and <see cref="Result"/>.
    /// </summary>
    public class PromptableWorkflowTemplate : IWorkflowDocumentTemplate, ILocationAwarePromptable
    {
        public PromptableWorkflowTemplate(
            string uniqueIdString,
            string factoryId,
            WorkflowDocumentType type,
            string icon,
            string name,
            string description,
            IReadOnlyCollection<OutputType> supportedOutputTypes,
            TargetFramework targetFramework,
            string newTemplateTitle = null,
            bool showAsErrorHandler = false,
            Func<string, bool> supportsPathPredicate = null)
        {
            UniqueId = uniqueIdString;
            FactoryId = factoryId;
            DocumentType = type;
            IconKey = icon;
            TemplateName = name;
            TemplateDescription = description;
            SupportedProjectTypes = supportedOutputTypes;
            TargetFramework = targetFramework;
            NewTemplateTitle = newTemplateTitle;
            ShowAsErrorHandler = showAsErrorHandler;
            SupportsPathPredicate = supportsPathPredicate;
        }

        public string UniqueId { get; }

        public string FactoryId { get; }

        public WorkflowDocumentType DocumentType { get; }

        public string IconKey { get; }

        public string TemplateName { get; }

        public string TemplateDescription { get; }

        public IReadOnlyCollection<OutputType> SupportedProjectTypes { get; }

        public TargetFramework TargetFramework { get; }

        /// <summary>The prompt's title; null for the default one made from the template's name.</summary>
        public string NewTemplateTitle { get; }

        /// <summary>The prompt offers to make the new workflow the project's global exception handler.</summary>
        public bool ShowAsErrorHandler { get; }

        /// <summary>Whether the template is offered for a folder; null offers it everywhere.</summary>
        public Func<string, bool> SupportsPathPredicate { get; }

        /// <summary>Offered to the user in the new-file menus; a hidden template is only made by code.</summary>
        public virtual bool IsUserSelectable => true;

        /// <summary>The template is not offered while the project cannot be edited.</summary>
        public bool RequiresProjectWriteAccess { get; set; }

        /// <summary>The folder that the prompt starts in.</summary>
        public string Location { get; set; }

        /// <summary>The new file's name, without its extension (set by the prompt).</summary>
        public string DocumentName { get; set; }

        /// <summary>The new file's full path (set by the prompt).</summary>
        public string Destination { get; set; }

        /// <summary>True when the user confirmed the prompt.</summary>
        public bool Result { get; set; }

        /// <summary>The template can make a document once a destination is chosen.</summary>
        public bool IsValid => !string.IsNullOrEmpty(Destination);

        /// <summary>The reference that template lists show: the template's unique id and whether a user may pick it.</summary>
        public TemplateReference ToReference() => new TemplateReference(UniqueId, IsUserSelectable);

        /// <summary>Handled when the prompter is a workflow template prompt and its prompt could be shown.</summary>
        public virtual bool TryHandlePrompter(IPrompter prompt)
            => prompt is IWorkflowTemplatePrompt workflowTemplatePrompt && workflowTemplatePrompt.Prompt(this);
    }
}
