using System.Collections.Generic;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Templates
{
    /// <summary>
    /// Makes the built-in project templates of a project kind, and project templates from a
    /// template file's data.
    /// </summary>
    public interface IProjectTemplateFactory
    {
        IReadOnlyCollection<TemplateReference> SupportedTemplateReferences { get; }

        ProjectTemplate FromTemplateId(string templateId);

        ProjectTemplate GetBlankTemplate();

        ProjectTemplate CreateProjectTemplate(TemplateData templateData);
    }
}
