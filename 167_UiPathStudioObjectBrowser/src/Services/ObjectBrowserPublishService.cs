/*
 * Publishes object-browser items as packages and extracts libraries or app versions into new
 * library projects. Both flows build a project from the "ObjectBrowserPackage" template with the
 * current project's referenced packages. Publish creates that project silently in a fresh
 * temporary folder and hands it to the publish command together with an ObjectPublisher built by
 * the injected factory. Extraction lets the user edit the template in a prompt, creates the
 * project, copies the chosen objects into the project's local source, and then either opens the
 * project or adds it to recent projects. Commands call the node selector on each execute and
 * can-execute check, so they follow the current selection.
 */
using System;
using UiPath.Studio.App.Desktop.Commands;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.LocalizationResources;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.StartPage;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.ObjectBrowser.Interfaces;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using UiPath.Studio.ProjectPackager.Publish.Models;
using UiPath.Studio.ProjectPackager.Publish.Services;

namespace UiPath.Studio.ObjectBrowser.Services
{
    public class ObjectBrowserPublishService : IObjectBrowserPublishService
    {
        #region Constants

        /// <summary>
        /// App is publishable but not extractable; Library and AppVersion are both.
        /// </summary>
        private static readonly HashSet<string> PublishableTypes = new HashSet<string>() { 
            "Library", 
            "App", 
            "AppVersion",  
        };

        private static readonly HashSet<string> ExtractableTypes = new HashSet<string>() {
            "Library",
            "AppVersion",
        };

        #endregion

        #region Private members

        private readonly IObjectBrowserShellService _browserService;
        private readonly ICommandFactory _commandFactory;
        private readonly IApplicationStateService _stateService;
        private readonly IProjectService _projectService;
        private readonly ITemplateService _templateService;
        private readonly IFileSystem _fileSystem;
        private readonly IDialogService _dialogService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IOpenCloseCommandsService _openCloseCommandsService;
        private readonly Func<IProject, IObjectNodeModel, ObjectPublisher> _publishContextFactory;
        private readonly IShellServiceProxy<PublishProjectCommand> _publishServiceProxy;
        private readonly IRecentProjectsService _recentProjectsService;

        #endregion

        #region Constructors

        public ObjectBrowserPublishService(IObjectBrowserShellService browserService, ICommandFactory commandFactory, IApplicationStateService stateService, 
            IProjectService projectService, ITemplateService templateService, IFileSystem fileSystem, IDialogService dialogService, IMessageBoxService messageBoxService,
            IOpenCloseCommandsService openCloseCommandsService, Func<IProject, IObjectNodeModel, ObjectPublisher> publishContextFactory,
            IShellServiceProxy<PublishProjectCommand> publishServiceProxy, IRecentProjectsService recentProjectsService)
        {
            _browserService = browserService;
            _commandFactory = commandFactory;
            _stateService = stateService;
            _projectService = projectService;
            _templateService = templateService;
            _fileSystem = fileSystem;
            _dialogService = dialogService;
            _messageBoxService = messageBoxService;
            _openCloseCommandsService = openCloseCommandsService;
            _publishContextFactory = publishContextFactory;
            _publishServiceProxy = publishServiceProxy;
            _recentProjectsService = recentProjectsService;
        }
        #endregion

        #region Public interface methods

        public TaskCommand GetPublishCommand(Func<IObjectNodeModel> objectModelSelector) => _commandFactory.CreateTaskCommand(() => Publish(objectModelSelector()), () => CanPublish(objectModelSelector().Type));

        public TaskCommand GetExtractLibraryCommand(Func<IObjectNodeModel> objectModelSelector) => _commandFactory.CreateTaskCommand(() => ExtractUiLibrary(objectModelSelector()), () => CanExtractUiLibrary(objectModelSelector()));

        public bool AcceptsPublish(string objectType) => PublishableTypes.Contains(objectType);

        public bool AcceptsLibrary(string objectType) => ExtractableTypes.Contains(objectType);

        /// <summary>
        /// The package name comes from the App itself, from the parent App of an AppVersion, or
        /// otherwise from the current project's display name, and then gets the objects-project
        /// suffix.
        /// </summary>
        public async Task Publish(IObjectNodeModel item)
        {
            string projectNameSource = null;
            switch (item.Type)
            {
                case "App":
                    projectNameSource = item.Name;
                    break;
                case "AppVersion":
                    projectNameSource = item.Parent.Name;
                    break;
            }

            if (projectNameSource is null)
            {
                projectNameSource = _projectService.CurrentProject.DisplayName;
            }

            var projectName = projectNameSource.GetObjectsProjectNameWithSuffix();

            var projectTemplate = _templateService.GetTemplate<IProjectTemplate>("ObjectBrowserPackage") as ProjectTemplate;

            // Builds a unique folder under the temp path, e.g. <temp>\<32 hex
            // digits>\<projectName>, so repeated publishes never collide; FullName gives the
            // absolute destination.
            projectTemplate.Destination = _fileSystem.Directory.CreateDirectory(_fileSystem.Path.Combine(_fileSystem.Path.GetTempPath(), Guid.NewGuid().ToString("N"), projectName)).FullName;
            projectTemplate.PredefinedDependencies = _projectService.CurrentProject.ReferencedPackages;
            projectTemplate.IsUserDefined = true;
            var project = await _projectService.CreateNewAsync(projectTemplate);
            // A null AllPackages on the current project becomes an empty list.
            var context = new ProjectPublishSettings
            {
                UseSourceProjectFactoryTag = false,
                PackageName = projectName,
                NugetFileGroups = new List<UiPath.Project.NugetFileGroup>(),
                AllPackages = _projectService.CurrentProject.AllPackages?.ToList() ?? Enumerable.Empty<ProjectPackage>().ToList(),
                ObjectPublisher = _publishContextFactory(project, item),
            };

            await _publishServiceProxy.Execute(new PublishProjectCommand(project, context, PublishOutputType.ObjectBrowserPackage));

        }


        #endregion

        #region Private methods

        /// <summary>
        /// Cancelling the prompt stops before anything is created. Any exception while creating the
        /// project or copying objects is shown as an error and ends the flow without the success
        /// question.
        /// </summary>
        private async Task ExtractUiLibrary(IObjectNodeModel objectModel)
        {
            var projectTemplate = _templateService.GetTemplate<IProjectTemplate>("ObjectBrowserPackage") as ProjectTemplate;

            projectTemplate.DefaultName = BuildExtractUiLibraryName(objectModel);
            projectTemplate.ProjectDescription = BuildExtractUiLibraryDescription(objectModel);
            // The cast assumes the current project is a workflow project model; the new library
            // takes its expression language.
            projectTemplate.ExpressionLanguage = (_projectService.CurrentProject as Studio.Plugin.Workflow.Shared.Services.Interfaces.IWorkflowProjectModel).ExpressionLanguage;
            _dialogService.ShowPrompt(projectTemplate);

            if (!projectTemplate.Result)
                return;

            projectTemplate.PredefinedDependencies = _projectService.CurrentProject.ReferencedPackages;
            projectTemplate.IsUserDefined = true;
            IProject project;
            try
            {
                project = await _projectService.CreateNewAsync(projectTemplate);

                // The new project's local source is the copy target for every object.
                var libary = _browserService.GetLocalSourceForPath(project.Directory);

                // A Library is extracted by copying each of its objects; any other accepted type
                // (AppVersion) is copied as one object.
                if (objectModel.Type == "Library")
                {
                    var children = _browserService.GetObjects(objectModel.Source);
                    foreach (var child in children)
                    {
                        await _browserService.CopyObject(objectModel.Source, libary, child.Reference, child, true);
                    }
                }
                else
                {
                    await _browserService.CopyObject(objectModel.Source, libary, objectModel.Reference, objectModel.GetObjectModel(), true);
                }
            }
            catch (Exception ex)
            {
                _messageBoxService.ShowError(Resources.Extract_ExtractErrorMessage, Resources.Extract_ExtractErrorTitle, ex);
                return;
            }

            // Answering yes opens the new project; any other answer only registers it in recent
            // projects.
            var result = _messageBoxService.ShowQuestion(string.Format(Resources.Extract_ExtractSuccessQuestion, project.DisplayName), Resources.Extract_ExtractSuccessTitle);

            if (result == true)
            {
                await _openCloseCommandsService.OpenProjectAsync(new OpenInformation { Path = project.FilePath });
            }
            else
            {
                _recentProjectsService.AddProject(project);
            }
        }

        private bool CanPublish(string objectType)
        {
            if (!_stateService.AllowEditOperations)
                return false;

            return AcceptsPublish(objectType);
        }

        /// <summary>
        /// Requires object-browser support, edit permission and an extractable type. A Library must
        /// also have children, which keeps the Aggregate calls in the name builders from throwing
        /// on an empty sequence.
        /// </summary>
        private bool CanExtractUiLibrary(IObjectNodeModel objectModel)
        {
            if (!_browserService.IsSupported())
                return false;

            if (!_stateService.AllowEditOperations)
                return false;

            if (!AcceptsLibrary(objectModel.Type))
                return false;

            if (objectModel.Type == "Library" && !objectModel.GetChildren().Any())
                return false;

            return true;
        }

        /// <summary>
        /// When no single name is found, child names are concatenated with no separator, e.g.
        /// "Login" and "Home" give "LoginHome", before the suffix is added.
        /// </summary>
        private string BuildExtractUiLibraryName(IObjectNodeModel objectModel)
        {
            var name = "";

            if (!TryGetLibraryNameFromObject(objectModel, out name))
            {
                name = objectModel.GetChildren().Select(c => c.Name).Aggregate((a, b) => a + b);

            }
            return name.GetObjectsProjectNameWithSuffix();
        }

        private string BuildExtractUiLibraryDescription(IObjectNodeModel objectModel)
        {
            var name = "";

            // Same fallback as the name, but joined with the list separator, e.g. "Login" +
            // separator + "Home".
            if (!TryGetLibraryNameFromObject(objectModel, out name))
            {
                name = objectModel.GetChildren().Select(c => c.Name).Aggregate((a, b) => a + strings.CommaListSeparator + b);
            }

            return string.Format(Resources.ExtractUIDescriptionFormat, name);
        }

        /// <summary>
        /// Only two cases yield a name. A Library at the root of the local source uses its only
        /// child's name, or the MultipleApps text when it has more than one child. An AppVersion
        /// uses its parent's name. Everything else returns false.
        /// </summary>
        private bool TryGetLibraryNameFromObject(IObjectNodeModel objectModel, out string name)
        {
            name = null;

            if (IsLocalSourceRootNode(objectModel))
            {
                var children = objectModel.GetChildren();
                if (children.Count > 1)
                    name = Resources.MultipleApps;
                else
                    name = children.FirstOrDefault().Name;
            }
            else if (objectModel.Type == "AppVersion")
                name = objectModel.Parent.Name;

            return name != null;
        }

        /// <summary>
        /// A Library counts as the local root only when its source id equals the local source's id;
        /// a null local source gives a null id in the comparison.
        /// </summary>
        private bool IsLocalSourceRootNode(IObjectNodeModel objectModel)
        {
            if (objectModel.Type == "Library" && objectModel.Source != null)
            {
                return objectModel.Source.Id == (_browserService as IObjectBrowserService).GetLocalSource()?.Id;
            }

            return false;
        }

        #endregion
    }
}
