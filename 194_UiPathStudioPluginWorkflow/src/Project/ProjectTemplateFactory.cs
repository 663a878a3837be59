using System;
using System.IO.Abstractions;
using System.Resources;
using UiPath.Project.ProjectData;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard.TemplateProject;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Factory;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;

namespace UiPath.Studio.Plugin.Workflow.Project
{
    /// <summary>
    /// The project templates of development projects: a template is created by the development
    /// project factory, or by the library factory when it makes a library. Plug-ins with templates
    /// of their own (the test automation ones) add them in a subclass and register their template
    /// projects in the repository that this factory takes.
    /// </summary>
    public class ProjectTemplateFactory : BaseProjectTemplateFactory
    {
        protected readonly ITemplateProjectRepository _templateProjectRepository;

        public ProjectTemplateFactory(IFileSystem fileSystem, IPathConstants pathConstants, Func<ITemplateProjectRepository> templateProjectRepository, IProjectTemplateBuilder projectTemplateFactory)
            : base(fileSystem, pathConstants, projectTemplateFactory)
        {
            _templateProjectRepository = templateProjectRepository();
        }

        protected override ResourceManager ResourceManager => strings.ResourceManager;

        /// <summary>
        /// A new blank process of the development project factory.
        /// </summary>
        public override ProjectTemplate GetBlankTemplate()
        {
            var template = CreateNewTemplate();
            template.IsBlank = true;
            template.OutputType = OutputType.Process;
            template.FactoryId = DevelopmentProjectFactory.WorkflowProjectFactoryId;
            return template;
        }

        protected override ProjectTemplate CreateNewTemplate()
        {
            return new ProjectTemplate();
        }

        protected override string GetTemplateFactoryId(TemplateData data)
        {
            return data.OutputType == OutputType.Library
                ? LibraryProjectFactory.LibraryProjectFactoryId
                : DevelopmentProjectFactory.WorkflowProjectFactoryId;
        }
    }
}
