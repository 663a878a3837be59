#pragma warning disable
namespace UiPath.Studio.ObjectBrowser.Services
{
    using Plugin.Workflow.Shared.Services.Interfaces;
    using Plugin.Workflow.Services;
    using Plugin.Workflow.Services.Interfaces;

    using UiPath.Studio.App.Desktop.Windows;
    using UiPath.Studio.Contracts;
    using UiPath.Studio.Contracts.Configuration;
    using UiPath.Studio.Contracts.Desktop;
    using UiPath.Studio.Contracts.Desktop.MVVM;
    using UiPath.Studio.ObjectBrowser.ActivitiesApi;
    using UiPath.Studio.ObjectBrowser.LocalizationResources;
    using UiPath.Studio.ObjectBrowser.Models;
    using UiPath.Studio.ObjectBrowser.Services.Interfaces;
    using UiPath.Studio.ObjectBrowser.ViewModels;
    using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;
    using UiPath.Studio.ObjectBrowser.ViewModels.Validation;
    using UiPath.Studio.ObjectBrowser.Views;
    using UiPath.Studio.ObjectBrowser.Interfaces;
    using UiPath.Studio.ObjectBrowser.Validation;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;

    using IFileSystem = System.IO.Abstractions.IFileSystem;
    using System.IO;

    /// <summary>
    /// Service for manipulating the Object Library from the shell appdomain
    /// All parameters and return values that are passed across the app domain should be <see cref="MarshalByRefObject"/> or serializable
    /// </summary>
    internal class ObjectBrowserShellService : MarshalByRefServiceProxyBase<IObjectBrowserCrossDomain>, IObjectBrowserShellService, IObjectBrowserService, IValidable
    {
        internal const string MachineSharedFolder = "UIDescriptors";

        private readonly IWindowFactory _windowFactory;
        private readonly IDispatcherService _dispatcherService;
        private readonly IExtendedFileSystem _extendedFileSystem;
        private readonly IProjectService _projectService;
        private readonly Func<IProjectUIService> _getProjectUIService;
        private readonly IFileSystem _fileSystem;
        private readonly IPathConstants _pathConstants;
        private readonly Func<IObjectBrowserMainViewModel> _getMainViewModel;
        private readonly Func<IObjectBrowserWindowManagementService> _getObjectBrowserManagementService;
        private readonly AddToLibraryViewModel.Factory _addToLibraryViewModelFactory;
        private readonly IObjectBrowserWindowManagementService _objectBrowserWindowManagementService;
        private readonly Func<bool, LibrarySourceModel, AddDialogObjectTreeModel> _addElementTreeModelFactory;
        private readonly IObjectBrowserDesignerRefreshService _objectBrowserDesignerRefreshService;
        private readonly IDocumentService _documentService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly Func<ObjectBrowserValidator> _getObjectBrowserValidator;
        private LibrarySourceModel _machineSource;
        private LibrarySourceModel _defaultSource;
        private LibrarySourceModel[] _packageSources;
        private LibrarySourceModel[] _allSources;

        /// <summary>
        /// Raised when the content of the libraries has changed
        /// </summary>
        public event Action ContentChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectBrowserShellService"/> class.
        /// </summary>
        /// <param name="appDomainController">Controller for the plugin child appdomain</param>
        public ObjectBrowserShellService(
            IAppDomainController appDomainController,
            IWindowFactory windowFactory,
            IDispatcherService dispatcherService,
            IExtendedFileSystem extendedFileSystem,
            IProjectService projectService,
            Func<IProjectUIService> getProjectUIService,
            IFileSystem fileSystemService,
            IPathConstants pathConstants,
            Func<IObjectBrowserMainViewModel> getMainViewModel,
            Func<IObjectBrowserWindowManagementService> getObjectBrowserManagementService,
            Func<bool, LibrarySourceModel, AddDialogObjectTreeModel> addElementTreeModelFactory,
            AddToLibraryViewModel.Factory addToLibraryViewModelFactory,
            IObjectBrowserWindowManagementService objectBrowserWindowManagementService,
            IObjectBrowserDesignerRefreshService objectBrowserDesignerRefreshService,
            IDocumentService documentService,
            IMessageBoxService messageBoxService,
            Func<ObjectBrowserValidator> getObjectBrowserValidator,
            IProjectValidationService projectValidationService)
            : base(appDomainController)
        {
            _windowFactory = windowFactory;
            _dispatcherService = dispatcherService;
            _extendedFileSystem = extendedFileSystem;
            _projectService = projectService;
            _getProjectUIService = getProjectUIService;
            _fileSystem = fileSystemService;
            _pathConstants = pathConstants;
            _getMainViewModel = getMainViewModel;
            _getObjectBrowserManagementService = getObjectBrowserManagementService;
            _addToLibraryViewModelFactory = addToLibraryViewModelFactory;
            _objectBrowserWindowManagementService = objectBrowserWindowManagementService;
            _addElementTreeModelFactory = addElementTreeModelFactory;
            _objectBrowserDesignerRefreshService = objectBrowserDesignerRefreshService;
            _documentService = documentService;
            _messageBoxService = messageBoxService;
            _getObjectBrowserValidator = getObjectBrowserValidator;

            // Opening, closing and dependency changes all rebuild the cached sources, because each
            // of them can change the project directory or the installed packages.
            _projectService.ProjectOpened += ProjectService_ProjectUpdated;
            _projectService.DependenciesChanged += ProjectService_ProjectUpdated;
            _projectService.ProjectClosed += ProjectService_ProjectUpdated;
            // Handlers added to the same event usually run in subscription order, so this runs
            // after ProjectService_ProjectUpdated has rebuilt the cached sources.
            _projectService.DependenciesChanged += (_, _) => RefreshActivityDesigners();
            // Registers this service with project validation; the validator itself comes from
            // GetValidator.
            projectValidationService.AddItemsToValidate(this);
        }

        /// <summary>
        /// Gets the LibrarySource for this project's Objects
        /// </summary>
        /// <returns>The library source</returns>
        public LibrarySourceModel GetLocalSource()
        {
            if (_defaultSource == null)
            {
                // InvalidateCache rebuilds every cached source, not only the local one. With no
                // project open, _defaultSource stays null, so each call rebuilds again.
                InvalidateCache();
            }

            return _defaultSource;
        }

        /// <summary>
        /// Gets the LibrarySource for this machine's Objects
        /// </summary>
        /// <returns>The library source</returns>
        public LibrarySourceModel GetMachineSource()
        {
            if (_machineSource == null)
            {
                InvalidateCache();
            }

            return _machineSource;
        }

        /// <summary>
        /// Gets the array of library sources
        /// </summary>
        /// <returns>Array of library sources</returns>
        public LibrarySourceModel[] GetLibrarySources()
        {
            // An empty array also triggers a rebuild. While the project is unsupported the rebuilt
            // array is always empty, so every call rebuilds the cache.
            if (_allSources == null || !_allSources.Any())
            {
                InvalidateCache();
            }

            return _allSources;
        }

        /// <summary>
        /// Clears the cached LibrarySources
        /// </summary>
        public void InvalidateCache()
        {
            // The order matters: GetLibrarySourcesInternal reads _machineSource, _defaultSource
            // and _packageSources, so those three must be assigned first.
            _defaultSource = GetDefaultSourceInternal();
            _machineSource = GetDefaultSharedInternal();
            _packageSources = GetPackageSourcesInternal();
            _allSources = GetLibrarySourcesInternal();
            // InnerService can be null before the plugin domain is connected; in that case only
            // the shell-side cache is rebuilt.
            InnerService?.InvalidateCache();
            // Runs on every invalidation, which includes each project change, so the current
            // project always gets the handler.
            SetupProjectEvents();
        }

        /// <summary>
        /// Unregister previous hasobject function (see IWorkflowProjectModelEvents) if exists and register new one
        /// </summary>
        private void SetupProjectEvents()
        {
            if (_projectService.CurrentProject is IWorkflowProjectModelEvents projectModel)
            {
                // Removing before adding keeps one subscription, however often the cache is
                // invalidated.
                projectModel.HasObjectsNeeded -= HasLocalObjects;
                projectModel.HasObjectsNeeded += HasLocalObjects;
            }
        }

        private bool HasLocalObjects()
        {
            // The IsSupported check comes first, so no objects are fetched across the domain for
            // an unsupported project.
            return IsSupported() && GetObjects(GetLocalSource()).Any();
        }

        /// <summary>
        /// Gets the LibrarySource for a given project directory
        /// </summary>
        /// <param name="path">The path of the project to create the LibrarySource for</param>
        /// <returns>The library source</returns>
        public LibrarySourceModel GetLocalSourceForPath(string path)
        {
            // A fresh Guid is made on every call, so the same folder gets a new Id after each
            // invalidation. Anything holding an older Id no longer matches GetLocalSource().Id.
            return new LibrarySourceModel
            {
                Id = Guid.NewGuid().ToString(),
                FolderPath = GetProjectLibrayPath(path),
                DisplayName = LocalizationResources.Resources.ObjectBrowserProjectUIDescriptorsNodeTitle,
                Name = LocalizationResources.Resources.ObjectBrowserProjectUIDescriptorsNodeTitle,
                ReadOnly = false,
                IsVisible = true
            };
        }

        /// <summary>
        /// Gets the LibrarySource for the default project's directory
        /// </summary>
        /// <returns>The library source</returns>
        private LibrarySourceModel GetDefaultSourceInternal()
        {
            // With no project open there is no local source. GetLibrarySourcesInternal drops this
            // null, and NotifyFileSystemChanged returns early.
            if (_projectService.CurrentProject == null)
            {
                return null;
            }

            return GetLocalSourceForPath(_projectService.CurrentProject.Directory);
        }

        /// <summary>
        /// Gets the LibrarySource for this machine's UIDescriptors
        /// </summary>
        /// <returns>The library source</returns>
        private LibrarySourceModel GetDefaultSharedInternal()
        {
            // The machine library is writable but hidden (IsVisible = false), and it uses relative
            // reference behaviour, unlike the project and package sources.
            return new LibrarySourceModel
            {
                Id = Guid.NewGuid().ToString(),
                FolderPath = GetMachinePath(),
                DisplayName = LocalizationResources.Resources.SnippetsUIDescriptorsNodeTitle,
                Name = LocalizationResources.Resources.SnippetsUIDescriptorsNodeTitle,
                ReadOnly = false,
                IsVisible = false,
                RelativeReferenceBehaviour = true,
            };
        }

        /// <summary>
        /// Gets the array of library sources
        /// </summary>
        /// <returns>Array of library sources</returns>
        private LibrarySourceModel[] GetLibrarySourcesInternal()
        {
            // An unsupported project yields an empty array, not null, so callers can enumerate it
            // without a check.
            if (!IsSupported())
            {
                return Array.Empty<LibrarySourceModel>();
            }

            // The order is machine, then project, then packages. Null entries, such as a missing
            // project source, are removed.
            return new[]
                {
                    _machineSource,
                    _defaultSource,
                }
                .Concat(_packageSources)
                .Where(a => a != null)
                .ToArray();
        }

        /// <summary>
        /// Gets the LibrarySources for packages
        /// </summary>
        /// <returns>The LibrarySources</returns>
        public LibrarySourceModel[] GetPackageSources()
        {
            return _packageSources;
        }

        /// <summary>
        /// Gets the LibrarySources for packages
        /// </summary>
        /// <returns>The LibrarySources</returns>
        private LibrarySourceModel[] GetPackageSourcesInternal()
        {
            // Returns an empty array, never null, so Concat in GetLibrarySourcesInternal and
            // SearchObject is always safe to call.
            var project = _projectService?.CurrentProject;
            if (project == null)
            {
                return Array.Empty<LibrarySourceModel>();
            }

            // Only packages that contain an .objects folder become sources. They are read-only,
            // and DisplayName joins id and version, e.g. "MyLib" and "1.2.0" give "MyLib 1.2.0".
            return project.AllPackages
                .Where(a => IsObjectLibrary(a))
                .Select(a => new LibrarySourceModel
                {
                    Id = Guid.NewGuid().ToString(),
                    FolderPath = GetPackageLibraryPath(a.FullPath),
                    Name = a.Id,
                    DisplayName = a.Id + " " + a.Version,
                    ReadOnly = true,
                    IsVisible = true
                })
                .ToArray();
        }

        private bool IsObjectLibrary(Contracts.Packaging.ProjectPackage package)
        {
            // A package with no FullPath cannot hold a library folder, so it is excluded instead
            // of passed to Path.Combine.
            if (package?.FullPath == null)
            {
                return false;
            }

            // This path must match GetPackageLibraryPath, or a package would be detected here but
            // given a different folder.
            return _fileSystem.Directory.Exists(Path.Combine(package.FullPath, @"contentFiles\any\any", ".objects"));
        }

        /// <summary>
        /// Handles the opening of different types of projects through the ProjectService
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Empty Event Args</param>
        private void ProjectService_ProjectUpdated(object sender, EventArgs e)
        {
            // The cache is rebuilt before enabling and notifying, so IsSupported and listeners see
            // the new project's sources.
            InvalidateCache();
            UpdateObjectBrowserEnabled();
            OnContentChanged();
        }

        /// <summary>
        /// Disables the Object Browser panel for unsuported types of projects (i.e. Legacy projects).
        /// </summary>
        public void UpdateObjectBrowserEnabled()
        {
            _objectBrowserWindowManagementService.EnableObjectBrowser(IsSupported());
        }

        /// <summary>
        /// Fires the <see cref="ContentChanged"/> event
        /// </summary>
        public void OnContentChanged(params string[] sources)
        {
            // The event and the refresh are queued on the dispatcher, so they run after the caller
            // returns, on the UI thread.
            _dispatcherService.BeginInvoke(() =>
            {
                ContentChanged?.Invoke();
                NotifyFileSystemChanged(sources);
            });
        }

        /// <summary>
        /// Tiggers the <see cref="DragDrop.DragEnter"/> event 
        /// </summary>
        /// <param name="type">Serialised type of the object</param>
        /// <param name="content">Collection of Content Tags in json format</param>
        public void TriggerBeginObjectDrag(string type, string[] content)
        {
            InnerService.TriggerBeginObjectDrag(type, content);
        }

        /// <summary>
        /// Tiggers the <see cref="Window.PreviewDragOver"/> event
        /// This is necessary since PreviewDrag is not firing when the dragging operation get outside the app domain of the tool
        /// </summary>
        public void TriggerEndObjectDrag()
        {
            InnerService.TriggerEndObjectDrag();
        }

        /// <summary>
        /// Activates the Object Create window
        /// </summary>
        /// <param name="criteria">The pre-existing criteria</param>
        /// <returns>The newly created object path or Null if no change is done</returns>
        public AppDomainAwaitable<ObjectCreateCriteria> ShowObjectCreateWindowCrossDomain(
            ObjectCreateCriteria criteria,
            LibrarySourceModel source = null)
        {
            // Wraps the dialog so the plugin domain can await it; the cancellation token is not
            // passed on.
            return new AppDomainAwaitable<ObjectCreateCriteria>(
                async (ct) => await ShowObjectCreateWindow(criteria, source));
        }

        /// <summary>
        /// Activates the Object Create window
        /// </summary>
        /// <param name="criteria">The pre-existing criteria</param>
        /// <returns>The newly created object path or Null if no change is done</returns>
        public Task<ObjectCreateCriteria> ShowObjectCreateWindow(ObjectCreateCriteria criteria, LibrarySourceModel source = null)
        {
            // A null criteria becomes an empty one; the selection filter then accepts every
            // object.
            criteria ??= new ObjectCreateCriteria();

            return _dispatcherService.InvokeAsync(() =>
            {
                // The default source is resolved inside the dispatcher call, so it reflects the
                // cache at the time the dialog opens.
                source ??= GetLocalSource();
                // The tree model is disposed when the dialog closes, on both the accept and the
                // cancel path.
                using var treeModel = _addElementTreeModelFactory(true, source);
                var viewModel = _addToLibraryViewModelFactory(source, treeModel, criteria);
                var selectionFilter = GetSelectionFilter(criteria);
                treeModel.TriggerRefresh(selectionFilter);
                var result = _windowFactory.ShowDialog<AddToLibraryView>(viewModel);
                // Only an accepted dialog returns the criteria. Any other result notifies a
                // content change for the source and returns null.
                if (result == true)
                {
                    return criteria;
                }

                OnContentChanged(source?.Id);
                return null;
            });
        }

        /// <summary>
        /// Builds a filter from the selection names of the criteria's contents. Contents with no
        /// known selection are ignored.
        /// </summary>
        private Func<ObjectModel, bool> GetSelectionFilter(ObjectCreateCriteria criteria)
        {
            Func<ObjectModel, bool> result = _ => true;
            var selectionTypes = new HashSet<string>(criteria.Content?
                .Select(a => GetContentSelection(a)?.SelectionName)
                .Where(a => a != null).Distinct()
                ?? Enumerable.Empty<string>());
            // With no selection names the filter accepts everything.
            if (selectionTypes.Count == 0)
            {
                return result;
            }

            // Objects without a SelectionName always pass; the others must match one of the
            // criteria's selection types.
            result = m => (m.SelectionName == null || selectionTypes.Contains(m.SelectionName));
            return result;
        }

        /// <summary>
        /// Connects this service to the AppDomain mirror service and then to the core Shell service
        /// </summary>
        protected override void OnAfterConnectToInnerService()
        {
            // After the base connection, a duplex inner service is handed this instance so that it
            // can call back into the shell domain.
            base.OnAfterConnectToInnerService();
            (InnerService as IDuplexService<IObjectBrowserShellService>)?.Connect(this);
        }

        /// <summary>
        /// Shows the selection editor for a content within an element
        /// </summary>
        /// <param name="sourceId">The source id hosting the content</param>
        /// <param name="objectReference">The object to edit content from</param>
        /// <param name="contentName">The name of the content to edit, if null or empty all contents will be displayed (but not saved)</param>
        /// <param name="owner">The window handle this dialog will be modal to</param>
        /// <returns>True or False depending on dialog result, null if the dialog is closed in any other way / or updating to this content is not necessary</returns>
        public async Task<bool?> ShowContentEditor(string sourceId, string objectReference, string contentName, IntPtr owner = default)
        {
            // Both the cross-domain waitable and its awaiter are disposed after the await
            // completes, including when it throws.
            using var domainWaitable = InnerService.ShowContentEditor(sourceId, objectReference, contentName, owner);
            using var awaiter = domainWaitable.AsAwaitable();
            bool? result = await awaiter.ConfigureAwait(true);
            if (result == true)
            {
                // Only a confirmed edit notifies the file system; false and null leave the project
                // untouched.
                NotifyFileSystemChanged(sourceId);
            }

            return result;
        }

        /// <summary>
        /// Gets the icon of a content as a byte array
        /// </summary>
        /// <param name="contentName">The name of the content</param>
        /// <returns>The icon as an array of bytes</returns>
        public byte[] GetContentIcon(string contentName)
        {
            return InnerService.GetContentIcon(contentName);
        }

        /// <inheritdoc/>
        public async Task<string> GetObjectPath(LibrarySourceModel source, ObjectModel objectModel)
        {
            // A null object returns null without crossing into the plugin domain.
            if (objectModel != null)
            {
                using var domainWaitable = InnerService.GetObjectPath(source, objectModel);
                using var awaiter = domainWaitable.AsAwaitable();
                return await awaiter.ConfigureAwait(true);
            }

            return null;
        }

        /// <inheritdoc/>
        public async Task<string[]> GetObjectPaths(LibrarySourceModel source, ObjectModel objectModel)
        {
            if (objectModel != null)
            {
                using var domainWaitable = InnerService.GetObjectPaths(source, objectModel);
                using var awaiter = domainWaitable.AsAwaitable();
                return await awaiter.ConfigureAwait(true);
            }

            return null;
        }

        public string GetMachinePath()
        {
            // The machine library lives in the UIDescriptors folder under the roaming product
            // folder.
            return _extendedFileSystem.Path.Combine(_pathConstants.ProductFolderForRoamingUser, MachineSharedFolder);
        }

        /// <summary>
        /// This uses System.IO.Path directly, not the injected file system, so it works without an
        /// instance.
        /// </summary>
        public static string GetProjectLibrayPath(string projectPath)
        {
            return Path.Combine(projectPath, ".objects");
        }

        public static string GetPackageLibraryPath(string packagePath)
        {
            return Path.Combine(packagePath, @"contentFiles\any\any", ".objects");
        }

        /// <summary>
        /// Gets the array of <see cref="ObjectModel"/> children of the model identified by the source and path
        /// </summary>
        /// <param name="source">The source which hosts the object</param>
        /// <param name="parent">The parent object</param>
        /// <returns>The child objects</returns>
        public ObjectModel[] GetObjects(LibrarySourceModel source, ObjectModel parent = null)
        {
            return InnerService.GetObjects(source, parent);
        }

        /// <summary>
        /// Gets the array of <see cref="ObjectModel"/> children of the model identified by the source and path
        /// </summary>
        /// <param name="source">The source which hosts the object</param>
        /// <param name="parent">The parent object</param>
        /// <returns>The child objects</returns>
        public async Task<ObjectModel[]> GetObjectsAsync(LibrarySourceModel source, ObjectModel parent = null)
        {
            using var domainWaitable = InnerService.GetObjectsAsync(source, parent);
            using var awaitable = domainWaitable.AsAwaitable();
            return await awaitable.ConfigureAwait(true);
        }

        /// <summary>
        /// Gets the <see cref="ContentModel"/> array identified by the object and content name
        /// </summary>
        /// <param name="contentName">Name of the content</param>
        /// <returns>The content</returns>
        public ContentModel GetContent(string contentName)
        {
            // The explicit cast selects the single-name overload through the IObjectBrowserService
            // interface.
            var result = ((IObjectBrowserService)InnerService).GetContent(contentName);
            if (result == null)
            {
                return null;
            }

            // The icon is not fetched here; the delegate asks the inner service only when the icon
            // is requested.
            result.SetIconRetrieval(() => GetContentIcon(result.Name));
            return result;
        }

        /// <summary>
        /// Gets the <see cref="ContentModel"/> array identified by the object and content name
        /// </summary>
        /// <param name="source">The source hosting the object</param>
        /// <param name="reference">The object reference</param>
        /// <returns>The contents</returns>
        public ContentModel[] GetContent(LibrarySourceModel source, string reference)
        {
            var result = InnerService.GetContent(source, reference);
            return result
                .Select(a =>
                {
                    a.SetIconRetrieval(() => GetContentIcon(a.Name));
                    // Each content is tagged with whether its expression language matches the
                    // project's.
                    a.SameAsProjectLanguage = HasProjectLanguage(a);
                    return a;
                })
                .ToArray();
        }

        private bool HasProjectLanguage(ContentModel content)
        {
            // Content without a language is treated as matching any project.
            if (content?.Language == null)
            {
                return true;
            }

            var contentLanguage = content.Language;
            var projectLanguage = (_projectService.CurrentProject as IWorkflowProjectModel)?.ExpressionLanguage;
            return contentLanguage == projectLanguage;
        }

        /// <summary>
        /// Gets the <see cref="ContentModel"/> array identified by the object and content name
        /// </summary>
        /// <param name="source">The source hosting the object</param>
        /// <param name="reference">The object reference</param>
        /// <returns>The contents</returns>
        public async Task<ContentModel[]> GetContentAsync(LibrarySourceModel source, string reference)
        {
            using var domainWaitable = InnerService.GetContentAsync(source, reference);
            using var awaitable = domainWaitable.AsAwaitable();
            return (await awaitable.ConfigureAwait(true))
                .Select(a =>
                {
                    a.SetIconRetrieval(() => GetContentIcon(a.Name));
                    a.SameAsProjectLanguage = HasProjectLanguage(a);
                    return a;
                })
                .ToArray();
        }

        /// <summary>
        /// Returns the xml code for the content of an object
        /// </summary>
        /// <param name="source">The source hosting the target object</param>
        /// <param name="model">The target object</param>
        /// <param name="contentName">The name of the content we want for the given object</param>
        /// <returns>The xml code head is trimmed</returns>
        public async Task<string> GetContentData(LibrarySourceModel source, ObjectModel model, string contentName)
        {
            using var domainWaitable = InnerService.GetContentData(source, model, contentName);
            using var awaitable = domainWaitable.AsAwaitable();
            return await awaitable.ConfigureAwait(true);
        }

        /// <summary>
        /// Deletes element(s) recursively
        /// </summary>
        /// <param name="source">The source hosting the object</param>
        /// <param name="model">The object</param>
        public async Task Delete(LibrarySourceModel source, ObjectModel model)
        {
            // Descendants are collected before the delete, while they still exist in the source,
            // so their references can be refreshed afterwards.
            var allChildren = await GetObjectsRecursiveAsync(source, model);

            using var domainWaitable = InnerService.Delete(source, model.Reference);
            using var awaitable = domainWaitable.AsAwaitable();
            // A failed delete refreshes nothing.
            if (!await awaitable.ConfigureAwait(true))
            {
                return;
            }

            // The deleted object itself comes first, followed by every descendant, so designers
            // that use any of them are refreshed.
            var allReferences = new[] { model.Reference }.Concat(allChildren.Select(m => m.Reference)).ToList();
            await _objectBrowserDesignerRefreshService.RefreshLibraryContent(allReferences);
        }

        /// <summary>
        /// Get the <see cref="ObjectModel"/> identified by reference
        /// </summary>
        /// <param name="source">The source hosting the object</param>
        /// <param name="reference">The object reference</param>
        /// <returns>The object or null</returns>
        public async Task<ObjectModel> Get(LibrarySourceModel source, string reference)
        {
            using var domainWaitable = InnerService.Get(source, reference);
            using var awaitable = domainWaitable.AsAwaitable();
            return await awaitable.ConfigureAwait(true);
        }

        /// <summary>
        /// Get the parent of the <see cref="ObjectModel"/> identified by reference
        /// </summary>
        /// <param name="source">The source hosting the object</param>
        /// <param name="reference">The object reference</param>
        /// <returns>The parent object or null</returns>
        public async Task<ObjectModel> GetParent(LibrarySourceModel source, string reference)
        {
            using var domainWaitable = InnerService.GetParent(source, reference);
            using var awaitable = domainWaitable.AsAwaitable();
            return await awaitable.ConfigureAwait(true);
        }

        /// <summary>
        /// Get list of content images associated with the given element
        /// </summary>
        public async Task<string[]> GetImages(LibrarySourceModel source, string reference, string content)
        {
            using var domainWaitable = InnerService.GetImages(source, reference, content);
            using var awaitable = domainWaitable.AsAwaitable();
            return await awaitable.ConfigureAwait(true);
        }

        /// <summary>
        /// Get image based on the reference of the image
        /// </summary>
        public async Task<byte[]> GetImage(LibrarySourceModel source, string imageRef)
        {
            using var domainWaitable = InnerService.GetImage(source, imageRef);
            using var awaitable = domainWaitable.AsAwaitable();
            return await awaitable.ConfigureAwait(true);
        }

        public async Task<IReadOnlyCollection<string>> GetReferenceAliases(
            string[] references,
            bool checkExists,
            CancellationToken ct)
        {
            using var domainWaitable = InnerService.GetReferenceAliasesCrossDomain(references, checkExists);
            // The caller's token cancels the cross-domain work. The registration is disposed with
            // the method, so a later cancel does not reach a finished waitable.
            using var registration = ct.Register(domainWaitable.Cancel);
            using var awaiter = domainWaitable.AsAwaitable();
            return await awaiter.ConfigureAwait(true);
        }

        /// <summary>
        /// Checks a name's existence in a given context (identified by the object source and parent)
        /// </summary>
        /// <param name="source">The source hosting the object</param>
        /// <param name="name">The name to check</param>
        /// <param name="parentRef">The parent containing the object to check</param>
        /// <returns>The new name or null if exists</returns>
        public string NameExists(LibrarySourceModel source, string name, string parentRef)
        {
            return InnerService.NameExists(source, name, parentRef);
        }

        /// <summary>
        /// Checks a name's existence in a given context (identified by the object source and parent)
        /// </summary>
        /// <param name="source">The source hosting the object</param>
        /// <param name="name">The name to check</param>
        /// <param name="parentRef">The parent containing the object to check</param>
        /// <returns>The new name or null if exists</returns>
        public async Task<string> NameExistsAsync(LibrarySourceModel source, string name, string parentRef, CancellationToken ct)
        {
            using var domainWaitable = InnerService.NameExistsAsync(source, name, parentRef);
            using var registration = ct.Register(domainWaitable.Cancel);
            using var awaiter = domainWaitable.AsAwaitable();
            return await awaiter.ConfigureAwait(true);
        }

        /// <summary>
        /// Saves either a new or existing element
        /// </summary>
        /// <param name="source">The source hosting the object</param>
        /// <param name="model">The model representing the new or edited element</param>
        /// <returns>The saved model or null</returns>
        public async Task<ObjectModel> Save(LibrarySourceModel source, ObjectModel model)
        {
            using var domainWaitable = InnerService.Save(source, model);
            using var awaiter = domainWaitable.AsAwaitable();
            var result = await awaiter.ConfigureAwait(true);
            // The notification and the designer refresh run even when the save returns null.
            NotifyFileSystemChanged(source.Id);
            await _objectBrowserDesignerRefreshService.RefreshLibraryContent(model.Reference);
            return result;
        }

        /// <summary>
        /// Copies the object located in a source under a new destination
        /// </summary>
        /// <param name="source">The source hosting the object</param>
        /// <param name="destination">The destination where the new object will be moved</param>
        /// <param name="sourceRef">The source object's reference</param>
        /// <param name="destinationData">The destination details</param>
        /// <param name="copyChilds">Indicates whether recursive copy of childs is executed</param>
        /// <returns>The copied item or null</returns>
        public async Task<ObjectModel> CopyObject(
            LibrarySourceModel source,
            LibrarySourceModel destination,
            string sourceRef,
            ObjectModel destinationData,
            bool copyChilds = true)
        {
            using var domainWaitable = InnerService.CopyObject(source, destination, sourceRef, destinationData, copyChilds);
            using var awaitable = domainWaitable.AsAwaitable();
            var result = await awaitable.ConfigureAwait(true);
            if (result == null)
            {
                return result;
            }

            // Descendants are read from the destination, because the copy creates new references
            // there.
            var allChildren = await GetObjectsRecursiveAsync(destination, result);
            var allReferences = new[] { result.Reference }.Concat(allChildren.Select(m => m.Reference)).ToList();
            await _objectBrowserDesignerRefreshService.RefreshLibraryContent(allReferences);
            return result;
        }

        /// <summary>
        /// Check if the given object comes from the Machine Library source.
        /// </summary>
        /// <param name="source">The source hosting the object</param>
        /// <returns>True or False indicating whether the given source is the Machine source (UIDescriptors llibrary)</returns>
        public bool IsMachineSource(LibrarySourceModel source)
        {
            // A null source is never the machine source.
            if (source == null)
            {
                return false;
            }
            // The comparison uses FolderPath, not Id, because a new Id is generated on every cache
            // rebuild.
            return source?.FolderPath == GetMachineSource()?.FolderPath;
        }

        public bool IsSupported()
        {
            // With no connected inner service, this is always false.
            return InnerService?.IsSupported() ?? false;
        }

        public bool HasModernSupport()
        {
            // Only a workflow project with ModernBehavior set to true counts; anything else,
            // including no project, is false.
            return (_projectService.CurrentProject as IWorkflowProjectModel)?.DesignOptions?.ModernBehavior == true;
        }

        public bool SupportsObjectRecorder()
        {
            return InnerService?.SupportsObjectRecorder() ?? false;
        }

        /// <summary>
        /// Displays the object browser and shows the object passed as argument
        /// </summary>
        /// <param name="sourceId">The source hosting the object</param>
        /// <param name="objectReference">The object to view</param>
        public void FocusObject(string sourceId, string objectReference)
        {
            // Needed because the owner view (object recorder) will be closed
            _dispatcherService.BeginInvoke(async () =>
            {
                // Runs at ApplicationIdle, after pending UI work; both factories may return null,
                // and then focusing is skipped.
                _getObjectBrowserManagementService.Invoke()?.FocusObjectBrowser();
                var mainViewModel = _getMainViewModel.Invoke();
                await (mainViewModel?.ObjectsViewModel.FocusObjectTreeNode(objectReference, sourceId) ?? Task.CompletedTask);
            }, DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Saves all the opened documents in Studio. Used as workaround for the checkin operation
        /// from some cases (ie: Object Browser ), since the entire Desktop version is done
        /// with reflection
        /// </summary>
        public void SaveAllDocuments()
        {
            // Needed because we need to have the focus on the main window
            _dispatcherService.BeginInvoke(async () =>
            {
                // Runs at ApplicationIdle, so the save starts after the queued UI work.
                await _documentService.SaveAll();
            }, DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Notifies Studio that the file system has been changed, and refresh the library content
        /// </summary>
        public void NotifyFileSystemChanged(params string[] sources)
        {
            // Without a project there is no local source, so nothing is refreshed.
            var localSourceId = GetLocalSource()?.Id;
            if (localSourceId == null)
            {
                return;
            }

            // if anything has changed in the local library
            if (sources.Distinct().Any(s => s == localSourceId))
            {
                // The next project refresh is suppressed in the objects view before Refresh is
                // triggered, so the view does not reload for this change.
                _getMainViewModel.Invoke()?.ObjectsViewModel?.IgnoreOneProjectRefresh();
                _getProjectUIService.Invoke().Refresh();
            }
        }

        public AppDomainAwaitable<bool?> ShowReuseObjectDialogCrossDomain(string objectReference, bool addingToLibrary)
        {
            return new AppDomainAwaitable<bool?>(
                async (ct) => await ShowReuseObjectDialog(objectReference, addingToLibrary));
        }

        public AppDomainAwaitable<bool?> ShowEditLinkedObjectDialogCrossDomain(string objectReference, bool isReindicating)
        {
            return new AppDomainAwaitable<bool?>(
                async (ct) => await ShowEditLinkedObjectDialog(objectReference, isReindicating));
        }

        public AppDomainAwaitable<bool?> ShowSaveChangesConfirmationCrossDomain(IntPtr owner)
        {
            return new AppDomainAwaitable<bool?>(
                async (ct) => _messageBoxService
                    .Question(
                        LocalizationResources.Resources.ObjectRecorder_SaveQuestion,
                        LocalizationResources.Resources.ObjectRecorder_Title)
                    .WithButtonSet(MessageBoxButton.YesNoCancel)
                    .WithOwnerHandle(owner)
                    .WithDefaultResult(MessageBoxResult.Yes).Show());
        }

        public AppDomainAwaitable<bool?> ShowDiscardChangesConfirmationCrossDomain(IntPtr owner)
        {
            return new AppDomainAwaitable<bool?>(
                async (ct) => _messageBoxService
                    .Question(
                        LocalizationResources.Resources.ObjectRecorder_DiscardQuestion,
                        LocalizationResources.Resources.ObjectRecorder_Title)
                    .WithButtonSet(MessageBoxButton.YesNo)
                    .WithOwnerHandle(owner)
                    .WithDefaultResult(MessageBoxResult.Yes).Show());
        }

        /// <summary>
        /// Shows a modal dialog notifing the user that a dublicate exists
        /// </summary>
        /// <param name="objectReference">The source of the dublicate</param>
        /// <param name="addingToLibrary">If the prompt was generated while reindicating an existing item or adding a new one</param>
        /// <returns>True if the user chooses to proceed with using the dublicate, false if they want to proceed creating the new item, or null if they cancel</returns>
        public Task<bool?> ShowReuseObjectDialog(string objectReference, bool addingToLibrary)
        {
            return _dispatcherService.InvokeAsync(async () =>
            {
                // Get the item to be used as a source for the dublicate
                (ObjectModel objectModel, LibrarySourceModel source) = await SearchObject(objectReference);
                // An object found in no source is answered as false ("create new") without showing
                // a dialog.
                if (objectModel == null)
                {
                    return false;
                }

                // Define the texts and title needed
                string textForIndication = objectModel.Type == "Screen"
                    ? LocalizationResources.Resources.ShowReuseObjectDialog_SubHeaderAddToLibraryScreen
                    : LocalizationResources.Resources.ShowReuseObjectDialog_SubHeaderAddToLibraryElement;
                string subheader = addingToLibrary
                    ? textForIndication
                    : LocalizationResources.Resources.ShowReuseObjectDialog_SubHeaderIndicate;
                string title = addingToLibrary
                    ? LocalizationResources.Resources.AddToObjectRepository
                    : LocalizationResources.Resources.ShowReuseObjectDialog_Title;

                string header = string.Format(LocalizationResources.Resources.ShowReuseObjectDialog_Header, objectModel.Name);
                if (objectModel.Type == "Element")
                {
                    // Walks Element, then Screen, then app version, then app; the header needs all
                    // three ancestor names.
                    ObjectModel screenModel = await GetParentOfType(source, objectReference, "Screen");
                    ObjectModel appVersionModel = await GetParent(source, screenModel.Reference);
                    ObjectModel appModel = await GetParent(source, appVersionModel.Reference);
                    header = string.Format(
                        LocalizationResources.Resources.ShowReuseObjectDialog_ElementHeader,
                        objectModel.Name,
                        appModel.Name,
                        appVersionModel.Name,
                        screenModel.Name);
                }
                else if (objectModel.Type == "Screen")
                {
                    // For a screen, the parent is the app version and the grandparent is the app.
                    ObjectModel appVersionModel = await GetParent(source, objectReference);
                    ObjectModel appModel = await GetParent(source, appVersionModel.Reference);
                    header = string.Format(
                        LocalizationResources.Resources.ShowReuseObjectDialog_ScreenHeader,
                        objectModel.Name,
                        appModel.Name,
                        appVersionModel.Name);
                }

                string message = header + Environment.NewLine + Environment.NewLine + subheader;
                // When adding, Yes reuses, No creates new and Cancel aborts. When indicating, OK
                // reuses and Cancel keeps the element in the activity.
                var buttonSet = addingToLibrary ? MessageBoxButton.YesNoCancel : MessageBoxButton.OKCancel;
                var button = addingToLibrary
                    ? new MessageBoxButtonCaptions()
                    {
                        Yes = LocalizationResources.Resources.ShowReuseObjectDialog_AnswerUseExisting,
                        No = LocalizationResources.Resources.ShowReuseObjectDialog_AnswerCreateNew,
                        Cancel = LocalizationResources.Resources.CancelButtonText,
                    }
                    : new MessageBoxButtonCaptions()
                    {
                        Ok = LocalizationResources.Resources.ShowReuseObjectDialog_AnswerUseExisting,
                        Cancel = LocalizationResources.Resources.ShowReuseObjectDialog_AnswerKeepInActivity
                    };
                var defaultResult = addingToLibrary ? MessageBoxResult.Yes : MessageBoxResult.OK;
                var question = _messageBoxService.Question(message, title).WithButtonSet(buttonSet,button).WithDefaultResult(defaultResult).Show();
                return question;
            });
        }

        private async Task<(ObjectModel, LibrarySourceModel)>
            SearchObject(string reference)
        {
            // Only the project source and the package sources are searched, in that order, and the
            // first match wins. The machine source is not searched.
            var sources = new LibrarySourceModel[] { GetLocalSource() }
                .Concat(GetPackageSources());

            foreach (var source in sources)
            {
                var objectModel = await Get(source, reference);
                if (objectModel != null)
                {
                    return (objectModel, source);
                }
            }

            return (null, null);
        }

        public async Task<ObjectModel> GetParentOfType(LibrarySourceModel source, string reference, string objectType)
        {
            // A null or empty reference returns null without a cross-domain call.
            if (string.IsNullOrEmpty(reference))
            {
                return null;
            }

            var parent = await GetParent(source, reference).ConfigureAwait(true);
            // Climbs one level per call until the type matches; reaching the root gives null.
            while (parent != null)
            {
                if (parent.Type == objectType)
                {
                    return parent;
                }

                parent = await GetParent(source, parent.Reference).ConfigureAwait(true);
            }

            return null;
        }

        /// <summary>
        /// Shows a modal dialog notifing the user that the element state is different on disk
        /// </summary>
        /// <param name="objectReference">The reference of the element</param>
        /// <param name="isReindicating">If the prompt was generated while reindicating an existing item or editing it</param>
        /// <returns>True if the user wants to reindicate, false if they want to edit, null if they cancel</returns>
        public Task<bool?> ShowEditLinkedObjectDialog(string objectReference, bool isReindicating)
        {
            return _dispatcherService.InvokeAsync(() =>
            {
                var answer = _messageBoxService.Question(
                    LocalizationResources.Resources.ShowEditLinkedObjectDialog_SubHeader,
                    LocalizationResources.Resources.ShowEditLinkedObjectDialog_Title)
                    .WithHeader(LocalizationResources.Resources.ShowEditLinkedObjectDialog_Header)
                    .WithImage(MessageBoxImage.Exclamation)
                    .WithButtonSet(
                        MessageBoxButton.YesNoCancel,
                        new MessageBoxButtonCaptions()
                        {
                            Yes = isReindicating
                                ? LocalizationResources.Resources.ShowEditLinkedObjectDialog_YesIndicateText
                                : LocalizationResources.Resources.ShowEditLinkedObjectDialog_YesEditText,
                            No = LocalizationResources.Resources.ShowEditLinkedObjectDialog_NoText,
                            Cancel = LocalizationResources.Resources.CancelButtonText,
                        })
                    .WithDefaultResult(MessageBoxResult.No)
                    .Show();
                return answer;
            });
        }

        public async Task<ObjectModel[]> GetObjectsRecursiveAsync(LibrarySourceModel source, ObjectModel parent = null)
        {
            using var domainWaitable = InnerService.GetObjectsRecursiveAsync(source, parent);
            using var awaitable = domainWaitable.AsAwaitable();
            return await awaitable.ConfigureAwait(true);
        }

        /// <summary>
        /// Refreshes the activity designers (calls the RoutedEvent)
        /// </summary>
        private void RefreshActivityDesigners()
        {
            // Skips the refresh when the project is unsupported or the plugin domain is not
            // connected.
            if (IsSupported() == false)
            {
                return;
            }

            // The refresh is queued on the dispatcher, so it does not run inside the event
            // handler.
            _dispatcherService.BeginInvokeAsync(
                async () => await _objectBrowserDesignerRefreshService.RefreshLibraryContent());
        }

        /// <summary>
        /// Validates compatibility for imports between the objects in the given source and the given container element
        /// </summary>
        /// <param name="childContentName">Name of the content that need parent aware show / hide</param>
        /// <param name="source">Source to look for descendants of container element</param>
        /// <param name="parent">Container element that needs to be validated</param>
        /// <returns>True or false depending if there are any compatible elements in the given source</returns>
        public ParentValidationResult ValidateParent(string childContentName, LibrarySourceModel source, ObjectModel parent)
        {
            return InnerService.ValidateParent(childContentName, source, parent);
        }

        /// <summary>
        /// Gets the Workflow types definition
        /// </summary>
        /// <returns>Array of serialized definitions</returns>
        public TaxonomyObjectType[] GetTaxonomyTypes()
        {
            return InnerService.GetTaxonomyTypes();
        }

        public bool HasObjectSelection(LibrarySourceModel source, ObjectModel obj)
        {
            // Only screens and elements with no stored content are offered a selection; GetContent
            // is called only for those types.
            return obj.Type is "Screen" or "Element" &&
                GetContent(source, obj.Reference).Any() is false &&
                InnerService.HasObjectSelection(source, obj);
        }

        public bool HasRecordSelection(LibrarySourceModel source, ObjectModel obj)
        {
            // && stops before the inner call for elements, and a disconnected inner service yields
            // false.
            return obj.Type is not "Element" && //Element -> no record selection, because we can't create this type of object from the recorder
                (InnerService?.HasRecordSelection(source, obj) ?? false);
        }

        public async Task<bool?> ShowObjectSelection(LibrarySourceModel source, ObjectModel obj)
        {
            using var domainWaitable = InnerService.ShowObjectSelection(source, obj);
            using var awaitable = domainWaitable.AsAwaitable();
            return await awaitable.ConfigureAwait(true);
        }

        public async Task<bool?> ShowObjectRecorder(LibrarySourceModel source, ObjectModel obj, string selectionName)
        {
            // Without recorder support this returns false, not null, and nothing crosses the
            // domain.
            if (!SupportsObjectRecorder())
            {
                return false;
            }

            using var domainWaitable = InnerService.ShowObjectRecorder(source, obj, selectionName);
            using var awaitable = domainWaitable.AsAwaitable();
            return await awaitable.ConfigureAwait(true);
        }

        /// <summary>
        /// Gets a collection of all the selections
        /// </summary>
        /// <returns>A collection with all available selections.</returns>
        public ObjectSelection[] GetAvailableObjectSelections()
        {
            // Returns an empty array, never null, when the plugin domain is not connected.
            return InnerService?.GetAvailableObjectSelections() ?? new ObjectSelection[] { };
        }

        /// <summary>
        /// Highlights an element on the screen
        /// </summary>
        /// <param name="source">The source hosting the object to highlight</param>
        /// <param name="obj">The object to highlight</param>
        public async Task ShowHighlight(LibrarySourceModel source, ObjectModel obj)
        {
            using var domainWaitable = InnerService.ShowHighlight(source, obj);
            using var awaitable = domainWaitable.AsAwaitable();
            await awaitable.ConfigureAwait(true);
        }

        /// <summary>
        /// Checks whether an object has a highlight
        /// </summary>
        /// <param name="source">The source hosting the object to highlight</param>
        /// <param name="obj">The object to highlight</param>
        public bool HasHighlight(LibrarySourceModel source, ObjectModel obj)
        {
            return InnerService.HasHighlight(source, obj);
        }

        /// <summary>
        /// Gets the <see cref="ObjectSelection"/> that identifies with the content name
        /// </summary>
        /// <param name="contentName">Name of the content</param>
        /// <returns>Name == null means the object is not selection aware - content can be updated at any time
        /// null means is not identifiable by internal rules</returns>
        public ObjectSelection GetContentSelection(string contentName)
        {
            return InnerService.GetContentSelection(contentName);
        }

        public bool HasActivitySupport()
        {
            return InnerService?.HasActivitySupport() ?? false;
        }

        public IValidator GetValidator()
        {
            return _getObjectBrowserValidator();
        }

        /// <summary>
        /// Syncs the panel's enabled state with the current project at start-up, before any project
        /// event fires.
        /// </summary>
        public void Initialize() {
            UpdateObjectBrowserEnabled();
        }
    }
}
