/*
 * Registers the project templates this plug-in offers: a test automation template and a mobile
 * testing template, each tied to its own folder name. When a template project repository is
 * available, it also adds a blank test project entry. Templates with a test-project output type
 * are bound to the same factory id that QAProjectFactory declares, and other output types fall
 * back to the base factory's choice. Titles come from the plug-in's own string resources.
 */
using System;
using System.IO.Abstractions;
using UiPath.Project.ProjectData;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Plugin.Workflow.QA.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard.TemplateProject;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using WorkflowProject = UiPath.Project.ProjectData.OutputType;
using ResourceManager = System.Resources.ResourceManager;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Factory;

namespace UiPath.Studio.Plugin.Workflow.QA.Project.Factory
{
    internal class ProTemplateFactory : ProjectTemplateFactory
    {
        internal const string TestAutomationTemplateFolderName = "Test Automation Project";
        internal const string TestAutomationTemplateId = "TestAutomationProjectTemplate";

        internal const string MobileTestingTemplateFolderName = "Mobile Testing Project";
        internal const string MobileTestingTemplateId = "MobileTestingProjectTemplate";

        public ProTemplateFactory(
            IFileSystem fileSystem,
            IPathConstants pathConstants,
            Func<ITemplateProjectRepository> templateProjectRepository,
            IProjectTemplateBuilder projectTemplateFactory)
            : base(fileSystem, pathConstants, templateProjectRepository, projectTemplateFactory)
        {
            AddTemplate(TestAutomationTemplateId, TestAutomationTemplateFolderName, true, true);
            AddTemplate(MobileTestingTemplateId, MobileTestingTemplateFolderName, true, true);

            // Runs after both AddTemplate calls; if the base left the repository field null, the
            // blank test entry is skipped.
            AddTemplateProjects();
        }

        private void AddTemplateProjects()
        {
            if (_templateProjectRepository == null)
            {
                return;
            }

            _templateProjectRepository.Register(new TemplateProjectDescription(strings.NewBlankTestProjectTemplateTitle, WorkflowProject.TestProject, ProjectProfile.Development) { TemplateId = TestAutomationTemplateId });
        }

        protected override ResourceManager ResourceManager => strings.ResourceManager;

        protected override string GetTemplateFactoryId(TemplateData data)
        {
            if (data.OutputType != WorkflowProject.TestProject)
            {
                return base.GetTemplateFactoryId(data);
            }

            // This literal matches QAProjectFactory.QAProjectFactoryId, so the two must change
            // together.
            return "{18D0A0D9-1F28-4B1F-B8AF-14ACD24C1AAD}";
        }
    }
}
