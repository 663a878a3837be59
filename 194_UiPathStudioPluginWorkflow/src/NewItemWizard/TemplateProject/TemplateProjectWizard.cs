/*
 * Implements the template-project wizard in two flows that share a list of registered template
 * descriptions. Run shows the new-project dialog over every registered description and returns the
 * chosen ProjectTemplate, or null. ExportAsTemplate first saves open documents and converts the
 * current project to a ProjectTemplate. It then shows the same dialog with a single entry, copies
 * the project to the template's destination, and reloads the copy from disk. Finally it stamps the
 * user's name, description and template flag on the copy, saves it, and offers to open it. Export
 * is only offered for projects whose output type and profile match a registered description.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.Templates;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard.TemplateProject;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.App.Desktop.Commands;
using Strings = UiPath.Studio.Plugin.Workflow.LocalizationResources.strings;
using DesktopStrings = UiPath.Studio.App.Desktop.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.NewItemWizard.TemplateProject
{
    internal class TemplateProjectWizard : ITemplateProjectWizard, ITemplateProjectRepository
    {
        private readonly TemplateProjectWizardViewModel.Factory _dialogFactory;
        private readonly IProfile _profile;
        private readonly IDocumentService _documentService;
        private readonly IMessageBoxService _messageBoxService;
        /// <summary>
        /// A factory rather than an instance, so the open/close service is resolved only when the
        /// user agrees to open the exported project.
        /// </summary>
        private readonly Func<IOpenCloseCommandsService> _openProjectService;
        private readonly IWorkflowProjectSaveAsService _projectSaveAsService;
        private readonly IWindowFactory _windowFactory;
        private readonly IWorkflowProjectRepository _workflowProjectRepository;
        /// <summary>
        /// Filled by Register in call order, with no duplicate check. Run lists every entry, and
        /// GetProjectTypeLabel takes the first match.
        /// </summary>
        private readonly List<ITemplateProjectDescription> _registeredTemplates = new List<ITemplateProjectDescription>();

        public TemplateProjectWizard(
            IWindowFactory windowFactory,
            IWorkflowProjectSaveAsService projectSaveAsService,
            IDocumentService documentService,
            IMessageBoxService messageBoxService,
            IWorkflowProjectRepository workflowProjectRepository,
            Func<IOpenCloseCommandsService> openProjectService,
            TemplateProjectWizardViewModel.Factory dialogFactory,
            IProfile profile)
        {
            _windowFactory = windowFactory;
            _projectSaveAsService = projectSaveAsService;
            _documentService = documentService;
            _messageBoxService = messageBoxService;
            _workflowProjectRepository = workflowProjectRepository;
            _openProjectService = openProjectService;
            _dialogFactory = dialogFactory;
            _profile = profile;
        }

        /// <summary>
        /// Returns false for the "Business" profile, for non-workflow projects, for projects
        /// already marked as templates, and when no registered description matches the project's
        /// output type and profile.
        /// </summary>
        public bool CanExportAsTemplate(IProject project)
        {
            if (_profile.ProfileKey == "Business")
                return false;

            var workflowProject = project as IWorkflowProjectModel;

            if (workflowProject == null || workflowProject.IsTemplate)
                return false;

            return (GetProjectTypeLabel(workflowProject) != null);
        }

        public async Task ExportAsTemplate(IProject project)
        {
            var workflowProject = (project as IWorkflowProjectModel) ??
                                  throw new InvalidOperationException("Only workflow projects are supported");

            // Documents are saved before the project is converted and copied. A save failure
            // becomes a RecoverableException, and the export ends before any dialog appears.
            await SaveAllDocumentsAsync();

            var projectTemplate = CreateProjectTemplate(project);
            // The converted DefaultName is wrapped in the localized name format, which makes it
            // the suggested name for the exported template.
            projectTemplate.DefaultName = string.Format(
                Strings.ExportAsTemplate_NameFormat,
                projectTemplate.DefaultName);

            // Each export gets its own view model from the factory.
            var wizardModel = _dialogFactory();
            var userConfirmed = ShowExportDialog(workflowProject, projectTemplate, wizardModel);

            // Both a cancelled dialog and a failed dialog setup end here, before anything is
            // written.
            if (!userConfirmed)
                return;

            string templateProjectPath;

            try
            {
                // Any failure while copying, reloading or saving the copy is rethrown as a
                // RecoverableException with the export-failure message, so the open-project prompt
                // is not shown.
                templateProjectPath = await SaveProjectAsTemplate(workflowProject, projectTemplate, wizardModel);
            }
            catch(Exception ex)
            {
                throw new RecoverableException(Shared.LocalizationResources.ExceptionMessages.ExportAsTemplateProjectFailed, exception:ex);
            }

            await PromptToOpenExtractedProject(templateProjectPath);
        }

        public void Register(ITemplateProjectDescription template)
        {
            _registeredTemplates.Add(template);
        }

        /// <summary>
        /// Returns null when nothing is registered, when none of the descriptions resolves to a
        /// template, or when the user cancels. Otherwise it returns the confirmed entry's model, on
        /// which the view model's Finish has set Result to true.
        /// </summary>
        public IProjectTemplate Run()
        {
            if (_registeredTemplates.Count == 0)
                return null;

            var wizardModel = _dialogFactory();

            if (!wizardModel.Setup(_registeredTemplates))
            {
                Trace.TraceError("Failed to resolve project templates");
                return null;
            }

            _windowFactory.ShowDialog<NewTemplateProjectWindow>(wizardModel);

            return wizardModel.UserConfirmedSelection ? wizardModel.SelectedTemplate.Model : null;
        }

        /// <summary>
        /// Runs on the reloaded copy, not on the open project. Setting IsTemplate also makes
        /// CanExportAsTemplate return false for the copy.
        /// </summary>
        private static void ApplyProperties(TemplateProjectWizardViewModel wizardModel, IWorkflowProject newProject)
        {
            newProject.Name = wizardModel.Name;
            newProject.Description = wizardModel.Description;
            newProject.IsTemplate = true;
        }

        private ProjectTemplate CreateProjectTemplate(IProject project)
        {
            // Only a ProjectTemplate result is accepted, because the dialog and
            // SaveProjectAsTemplate depend on its Destination and DefaultName.
            if (!(project.ConvertToTemplate() is ProjectTemplate projectTemplate))
                throw new InvalidOperationException("ExportAsTemplate: template not supported");

            return projectTemplate;
        }

        /// <summary>
        /// Returns the Name of the first registered description whose output type and profile both
        /// equal the project's, or null. Callers use the null result as the "not exportable" test.
        /// </summary>
        private string GetProjectTypeLabel(IWorkflowProjectModel workflowProject)
        {
            return _registeredTemplates
                .FirstOrDefault(t => t.ProjectOutputType == workflowProject.OutputType &&
                                     t.ProjectProfile == workflowProject.ProjectProfile)
                ?.Name;
        }

        /// <summary>
        /// Finds the project file in the directory, throwing if none is found, and reads it with an
        /// empty dictionary as the second argument to Read.
        /// </summary>
        private async Task<IWorkflowProject> LoadProject(string projectDir, IWorkflowProjectRepository repo)
        {
            var serializedProject = repo.LookupProjectFile(projectDir);

            if (serializedProject == null)
                throw new InvalidOperationException("Export as template: unexpected project lookup failure");

            return (await repo.Read(serializedProject, new Dictionary<string, string>())).Project;
        }

        private async Task PromptToOpenExtractedProject(string templateProjectPath)
        {
            // An empty path means there is nothing to open, so no question is asked.
            if (!string.IsNullOrEmpty(templateProjectPath))
            {
                var openProject = _messageBoxService.ShowQuestion(
                    DesktopStrings.ExportAsTemplateProject_OpenProjectQuestion,
                    DesktopStrings.ExportAsTemplateProject_DialogTitle);

                // Only an explicit true answer opens the project; any other answer, such as false,
                // is treated as no.
                var open = openProject == true;

                if (open)
                    await _openProjectService().OpenPath(templateProjectPath);
            }
        }

        private async Task SaveAllDocumentsAsync()
        {
            try
            {
                await _documentService.SaveAll();
            }
            catch (Exception ex)
            {
                throw new RecoverableException(
                    ex.Message,
                    title: DesktopStrings.ExportAsTemplateProject_DialogTitle,
                    exception: ex);
            }
        }

        private async Task<string> SaveProjectAsTemplate(IWorkflowProjectModel workflowProject,
            ProjectTemplate projectTemplate,
            TemplateProjectWizardViewModel wizardModel)
        {
            // The destination comes from the converted template, and the null-forgiving operator
            // assumes ConvertToTemplate filled it.
            var destinationDir = projectTemplate.Destination!;

            // The project is copied first and then re-read from disk, so ApplyProperties and Save
            // change only the copy. The open project keeps its name and stays a non-template.
            await _projectSaveAsService.SaveAs(workflowProject, destinationDir);

            var project = await LoadProject(destinationDir, _workflowProjectRepository);

            ApplyProperties(wizardModel, project);
            _workflowProjectRepository.Save(project);

            // This file path goes to the open-project prompt.
            return project.FilePath;
        }

        private bool ShowExportDialog(IWorkflowProjectModel workflowProject,
            ProjectTemplate projectTemplate,
            TemplateProjectWizardViewModel wizardModel)
        {
            // The matching registered description supplies the project-type label shown for the
            // single entry.
            var templateProjectDescription = GetProjectTypeLabel(workflowProject);

            if (templateProjectDescription == null)
            {
                Trace.TraceError("Export as template: unregistered project type");
                return false;
            }

            // Passing the converted template as Template keeps Setup from looking one up by id.
            // ProjectName carries the formatted DefaultName, so Setup's DefaultName assignment
            // keeps that same value.
            var projectTypeDescriptor = new TemplateProjectDescription(templateProjectDescription, workflowProject.OutputType, workflowProject.ProjectProfile)
            {
                Template = projectTemplate,
                WizardTitle = DesktopStrings.ExportAsTemplateProject_DialogTitle,
                ProjectDescription = projectTemplate.ProjectDescription,
                ProjectName = projectTemplate.DefaultName,
            };

            wizardModel.FinishButtonLabel = DesktopStrings.ExportAsTemplateProject_FinishButtonLabel;

            // Setup fails when the entry cannot produce a template, and the export then counts as
            // not confirmed.
            if (!wizardModel.Setup(new[] { projectTypeDescriptor }))
            {
                Trace.TraceError("Failed to resolve project templates");
                return false;
            }

            _windowFactory.ShowDialog<NewTemplateProjectWindow>(wizardModel);
            return wizardModel.UserConfirmedSelection;
        }
    }
}
