/*
 * Offers an Extract as Template action on RPA workflow files and turns the chosen file into a new
 * file template. When the command runs, it copies a template fetched by a fixed id into a fresh
 * ExtractAsFileTemplate with a default name. It fills that copy with the workflow file's full text
 * and the templates folder, shows it as a prompt, and creates the new document only if the prompt
 * reports success. Both the command's CanExecute and the execute path check that the project can
 * be edited.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading.Tasks;
using System.Xaml;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.Document;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.FileTemplates.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shell.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shell.Services.Interfaces;
using UiPath.Studio.Shared;
using AnalyticsCommandExtensions = UiPath.Studio.App.Desktop.Analytics.CommandAnalyticsExtensions;

namespace UiPath.Studio.Plugin.Workflow.Shell.Services
{
    internal class WorkflowTemplateProjectItemUIService : IWorkflowTemplateProjectItemUIService
    {
        private const string ExtractWorkflowAsTemplateIconUri = "WorkflowTemplatePublishableFileIcon";
        private readonly IResourceIconsService _resourceIconsService;
        protected readonly IApplicationStateService _stateService;
        protected readonly TaskCommand<IProjectItem> _extractWorkflowAsTemplateCommand;
        private readonly ITemplateService _templateService;
        private readonly IFileSystem _fileSystem;
        private readonly IFileTemplatesService _fileTemplatesService;
        private readonly IDialogService _dialogService;
        private readonly IDocumentService _documentService;

        public WorkflowTemplateProjectItemUIService(
          IResourceIconsService resourceIconsService,
          ICommandFactory commandFactory,
          IApplicationStateService stateService,
          ITemplateService templateService,
          IFileSystem fileSystem,
          IDialogService dialogService,
          IDocumentService documentService,
          IFileTemplatesService fileTemplatesService)
        {
            _resourceIconsService = resourceIconsService;
            _stateService = stateService;
            _templateService = templateService;
            _fileSystem = fileSystem;
            _dialogService = dialogService;
            _fileTemplatesService = fileTemplatesService;
            _documentService = documentService;
            // The command takes the clicked project item as its parameter, which the button
            // description supplies, and reports runs under the ExtractWorkflowAsTemplate analytics
            // name.
            _extractWorkflowAsTemplateCommand = AnalyticsCommandExtensions.WithAnalytics(commandFactory.CreateTaskCommand<IProjectItem>(ExtractAsTemplate, CanExtractAsTemplate), "ExtractWorkflowAsTemplate");
        }

        private async Task ExtractAsTemplate(IProjectItem projectItem)
        {
            // Repeats the CanExecute check, so a command invoked directly still does nothing when
            // editing is not allowed.
            if (!_stateService.CanEditProject())
            {
                return;
            }

            var freshPromptableFileTemplate = _templateService.GetTemplate<IDocumentTemplate>("{90DCBBED-5FBA-4113-9273-F0F92D3D0BBD}") as ExtractAsFileTemplate;
            // The name drops the source file's extension and appends a localized suffix, so
            // Main.xaml becomes Main followed by that suffix.
            var defaultFileName = $"{_fileSystem.Path.GetFileNameWithoutExtension(projectItem.Name)}{UiPath.Studio.App.Desktop.LocalizationResources.strings.ExtractAsFileTemplate_Suffix}";
            // A new instance copies the fetched template's fields but fixes the document type to
            // Workflow and uses the default name, so TemplateData and Location set below go on
            // this copy, not on the object the template service returned.
            var promptableFileTemplate = new ExtractAsFileTemplate(
              freshPromptableFileTemplate.UniqueId,
              freshPromptableFileTemplate.FactoryId,
              WorkflowDocumentType.Workflow,
              freshPromptableFileTemplate.IconKey,
              defaultFileName,
              freshPromptableFileTemplate.TemplateDescription,
              freshPromptableFileTemplate.SupportedProjectTypes,
              freshPromptableFileTemplate.TargetFramework,
              freshPromptableFileTemplate.NewTemplateTitle);

            var templatesLocation = this._fileTemplatesService.FileTemplatesFolder;
            // Ensures the templates folder before it is used as the new template's location.
            _fileSystem.EnforceDirectory(templatesLocation);
            // The whole workflow file is read as text and becomes the template's content.
            promptableFileTemplate.TemplateData = _fileSystem.File.ReadAllText(projectItem.Location);
            promptableFileTemplate.Location = templatesLocation;
            // ShowPrompt is called without await, and Result is read right after it returns.
            _dialogService.ShowPrompt(promptableFileTemplate);

            if (promptableFileTemplate.Result)
            {
                await _documentService.CreateNewAsync(promptableFileTemplate);
            }
        }

        private bool CanExtractAsTemplate(IProjectItem arg)
        {
            return _stateService.CanEditProject();
        }

        /// <summary>
        /// Yields the button only for RPA workflow files; any other item gets no actions.
        /// </summary>
        public IEnumerable<ActionControlDescription> EnumerateActions(IProjectItem item)
        {
            if (IsProjectItemRpaWorkflow(item))
            {
                yield return ExtractWorkflowAsTemplateControlDescription(item);
            }
        }

        private ActionControlDescription ExtractWorkflowAsTemplateControlDescription(IProjectItem item) => new ButtonDescription
        {
            IsEnabled = true,
            IsVisible = true,
            Label = UiPath.Studio.App.Desktop.LocalizationResources.strings.ProjectExplorer_ExtractAsTemplateContextMenu_Header,
            Command = this._extractWorkflowAsTemplateCommand,
            CommandParameter = (object)item,
            IconBrush = this._resourceIconsService.GetBrushFromKey(ExtractWorkflowAsTemplateIconUri)
        };

        /// <summary>
        /// True only for items with a location that has a workflow extension and that report
        /// themselves as RPA files through IQueryRpaFile.
        /// </summary>
        protected static bool IsProjectItemRpaWorkflow(IProjectItem projectItem) =>
          projectItem.Location != null && projectItem.Location.HasWorkflowExtension() && projectItem is IQueryRpaFile && (projectItem as IQueryRpaFile).IsRpa;
    }
}
