/*
 * Keeps a tree of project references in step with the open project. Project refreshes, saved
 * documents and visibility changes set a flag or fill path sets, and TriggerRefreshIfNecessary
 * runs the refresh command when ShouldRefresh sees a request. OnRefresh consumes the requests,
 * records which path nodes are expanded, shows a loading placeholder, awaits the enumerator and
 * then builds nodes through OnCreateViewModel, which reopens folders and workflows by path.
 * Requests that arrive during the await make it run again once it finishes. Reset empties the tree
 * and sets and cancels any refresh in flight through the shared cancellation source.
 */
namespace UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using App.Desktop.MVVM.Commands;
    using App.Desktop.TreeNodes;
    using App.Desktop.Trees;
    using Contracts;
    using Contracts.Desktop;
    using Interfaces;
    using LocalizationResources;
    using Models;
    using Models.Interfaces;
    using ObjectBrowser.Services;
    using Services;
    using Services.Interfaces;
    using Shared;
    using UiPath.Shared;

    /// <summary>
    /// The project references tree viewmodel.
    /// </summary>
    public class ProjectReferencesTreeViewModel : GenericTreeViewModel<IProjectReferenceModel>, IProjectReferencesTreeViewModel
    {
        /// <summary>
        /// Flag marking that project has changed indirectly : example, when the activities nuget package has updated.
        /// </summary>
        protected bool _hasPendingProjectRefresh = false;
        private readonly IObjectBrowserShellService _browserService;
        private readonly IDocumentService _documentService;
        private readonly IProjectActivitiesEnumerator _projectActivitiesEnumerator;
        private readonly IProjectReferencesUiService _projectReferencesUiService;
        private readonly IProjectService _projectService;
        private readonly IResourceIconsService _resourceIconsService;
        private readonly IWorkflowUiService _workflowUiService;
        /// <summary>
        /// Set only through SetInfobar and may stay null, so every use goes through the
        /// null-conditional operator.
        /// </summary>
        private IInfoBarService _infoBarService;
        /// <summary>
        /// Both placeholders are built on first need and reused by later refreshes: one shows the
        /// loading message, the other the message for a project with no folders or workflows.
        /// </summary>
        private TreeNodeViewModel<IProjectReferenceModel> _loadingPlaceholder;
        private TreeNodeViewModel<IProjectReferenceModel> _noActivityPlaceholder;
        /// <summary>
        /// Its token is passed to the enumerator in OnRefresh; Reset cancels it and swaps in a
        /// fresh source so later refreshes start uncancelled.
        /// </summary>
        private CancellationTokenSource _cancellationSource = new CancellationTokenSource();

        /// <summary>
        /// Flag marking that a document was changed and not saved since the last project references refresh.
        /// </summary>
        protected readonly HashSet<string> _modifiedUnsavedDocuments = new HashSet<string>();

        /// <summary>
        /// Flag marking that a document was changed and saved since the last project references refresh.
        /// </summary>
        protected readonly HashSet<string> _modifiedSavedDocuments = new HashSet<string>();
        /// <summary>
        /// Maps folder and workflow paths to whether their node was expanded, captured before each
        /// rebuild so the new nodes reopen the same way.
        /// </summary>
        private IDictionary<string, bool> _expandState = new Dictionary<string, bool>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectReferencesTreeViewModel"/> class.
        /// </summary>
        /// <param name="commandFactory">Command factory.</param>
        /// <param name="browserService">Browser service.</param>
        /// <param name="resourceIconsService">Resource icons service.</param>
        /// <param name="projectActivitiesEnumerator">Project activities enumerator.</param>
        /// <param name="projectReferencesUiService">Viewmodel factory.</param>
        /// <param name="projectService">Project service.</param>
        /// <param name="documentService">Document service.</param>
        /// <param name="workflowUiService">for`Workflow specific UI handling</param>
        public ProjectReferencesTreeViewModel(
            ICommandFactory commandFactory,
            IObjectBrowserShellService browserService,
            IResourceIconsService resourceIconsService,
            IProjectActivitiesEnumerator projectActivitiesEnumerator,
            IProjectReferencesUiService projectReferencesUiService,
            IProjectService projectService,
            IDocumentService documentService,
            IWorkflowUiService workflowUiService)
            : base(commandFactory)
        {
            _browserService = browserService;
            _resourceIconsService = resourceIconsService;
            _projectActivitiesEnumerator = projectActivitiesEnumerator;
            _projectReferencesUiService = projectReferencesUiService;
            _documentService = documentService;
            _workflowUiService = workflowUiService;
            _projectService = projectService;

            // Events for non-dirty documents move tracked paths from the unsaved set to the saved
            // set, which makes ShouldRefresh true.
            documentService.DocumentModified += OnDocumentModified;
        }

        /// <inheritdoc />
        public event EventHandler<bool> UiVisibilityChanged;

        /// <inheritdoc />
        public bool IsUiVisible { get; private set; }

        /// <summary>
        /// Handles the project refresh.
        /// </summary>
        public void HandleProjectRefresh()
        {
            // The flag stays set until the next OnRefresh consumes it, so a refresh that cannot
            // run now (hidden tree, no project) is retried by the next visibility change or saved
            // document.
            _hasPendingProjectRefresh = true;
            TriggerRefreshIfNecessary();
        }

        /// <summary>
        /// Handles the closed not saved document.
        /// </summary>
        public void NotifyRefreshProjectReferencesRequired(string workflowPath)
        {
            // Only records the path; the refresh waits until OnDocumentModified sees the document
            // non-dirty and moves the path to the saved set.
            _modifiedUnsavedDocuments.Add(workflowPath);
        }

        /// <inheritdoc />
        public void NotifyUiVisibilityChanged(bool isVisible)
        {
            // Set before triggering because CanRefresh reads IsUiVisible.
            IsUiVisible = isVisible;

            TriggerRefreshIfNecessary();

            UiVisibilityChanged?.Invoke(this, isVisible);

            _workflowUiService.NotifyUiVisiblityChanged(isVisible);
        }

        /// <inheritdoc />
        public override async Task OnRefresh()
        {
            try
            {
                _workflowUiService.Clear();

                _infoBarService?.CloseInfoBar();

                IsLoading = true;

                // Requests are consumed before the await, so anything recorded while enumeration
                // runs survives and is seen by ShouldRefresh at the end.
                ConsumeRefreshRequests();

                // Read from the current tree before it is cleared; the folder and workflow node
                // factories read _expandState while the new tree is built.
                _expandState = GetExpandState();

                TreeItems.Clear();

                TreeItems.Add(_loadingPlaceholder ?? (_loadingPlaceholder = CreateRootPlaceholderNode(App.Desktop.LocalizationResources.strings.LoadingBusyMessage)));

                FilterItems();

                // ConfigureAwait(true) resumes on the captured context, so TreeItems is changed on
                // the same context that filled it.
                var projectReferences = await _projectActivitiesEnumerator.GetProjectReferences(_cancellationSource.Token).ConfigureAwait(true);

                TreeItems.Clear();

                // Example: a project with zero folders and zero workflows gets the no-activity
                // placeholder instead of a project node.
                if (projectReferences.Folders.Count > 0 || projectReferences.Workflows.Count > 0)
                {
                    var projectReferencesNode = OnCreateViewModel(projectReferences, null);
                    TreeItems.Add(projectReferencesNode);
                }
                else
                {
                    TreeItems.Add(_noActivityPlaceholder ?? (_noActivityPlaceholder = CreateRootPlaceholderNode(Resources.NoUiActivityMessage)));
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation comes from Reset. The tree is left as Reset cleared it, and a
                // follow-up refresh is started only for requests recorded since then.
                if (!_hasPendingProjectRefresh && _modifiedSavedDocuments.Count == 0)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                ex.Trace("ProjectReferencesTreeViewModel:OnRefresh");

                TreeItems.Clear();

                // do not want to use the Text property from the shared assembly that's used on UiDesigner and for Studio needs to be taken from ObjectBrowser assembly
                if (ex.IsDatabaseLockedByAnotherInstance())
                {
                    _infoBarService?.ShowInfoBar(new InfoBarMessage(Resources.UIActivitesNotAvailable_DatabaseLocked));
                }

                FilterItems();
                // Returning skips the follow-up check, so a failed refresh is not repeated here;
                // the tree is left empty, which makes ShouldRefresh true for the next trigger.
                return;
            }
            finally
            {
                IsLoading = false;
            }

            // After a successful build the tree holds a node, so this repeats only when a project
            // refresh or saved document was recorded during the await; the cancellation path also
            // lands here when such requests exist. Otherwise base.OnRefresh runs.
            if (ShouldRefresh() && CanRefresh())
            {
                await OnRefresh();
            }
            else
            {
                await base.OnRefresh().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Sets the InfoBar-Viewmodel
        /// </summary>
        /// <param name="infoBarService">InfoBarService-Viewmodel</param>
        public void SetInfobar(IInfoBarService infoBarService)
        {
            _infoBarService = infoBarService;
        }

        /// <summary>
        /// Checks if the tree should be refreshed.
        /// </summary>
        /// <returns>Whether the tree refresh or not.</returns>
        internal bool ShouldRefresh()
        {
            // Example: after Reset empties TreeItems this is true with no requests at all, while a
            // built tree with an empty saved set and a clear flag gives false. Unsaved documents
            // alone never cause a refresh.
            return _modifiedSavedDocuments.Count > 0 || TreeItems.Count == 0 || _hasPendingProjectRefresh;
        }

        /// <summary>
        /// Adds not related single-select command in Tree's context menu
        /// </summary>
        /// <param name="item">Currently Selected <see cref="TreeNodeViewModel{TModel}"/></param>
        protected override void AddSingleSelectActions(TreeNodeViewModel<IProjectReferenceModel> item)
        {
            // Nodes with no model get no menu actions.
            if (item?.Model != null)
            {
                _contextMenuManager.AddMenuActions(_projectReferencesUiService.EnumerateActions(item.Model));
            }
        }

        /// <summary>
        /// Indicates whether the tree is in a valid state to refresh.
        /// </summary>
        /// <returns>The indicator.</returns>
        protected override bool CanRefresh()
        {
            // All four conditions must hold; a hidden tree or missing project defers the refresh
            // while the pending flag and sets keep the request.
            return base.CanRefresh() && _projectActivitiesEnumerator.IsAvailable && IsUiVisible && _projectService.CurrentProject != null;
        }

        /// <summary>
        /// Gets the icon from the key.
        /// </summary>
        /// <param name="iconKey">The icon key.</param>
        /// <returns>The icon.</returns>
        protected System.Windows.Media.DrawingImage GetIcon(string iconKey)
        {
            // Null or empty keys give no icon without asking the icon service.
            if (string.IsNullOrEmpty(iconKey))
            {
                return null;
            }

            return _resourceIconsService?.GetDrawingImageFromKey(iconKey);
        }

        /// <inheritdoc />
        protected override TreeNodeViewModel<IProjectReferenceModel> OnCreateViewModel(IProjectReferenceModel model, TreeNodeViewModel<IProjectReferenceModel> parentViewModel)
        {
            // Picks the factory by the model's runtime type: project, folder and workflow nodes
            // come from the workflow UI service, activities from the activity UI service, and
            // references and supported content are built here with their icons. Any other model
            // type throws.
            switch (model)
            {
                case ProjectNodeModel project:
                    return _workflowUiService.CreateProjectNode(project);
                case FolderNodeModel folder:
                    return CreateFolderNode(parentViewModel, folder);
                case WorkflowNodeModel workflow:
                    return CreateWorkflowNode(parentViewModel, workflow);
                case ActivityWithReference activityWithReference:
                    return _projectReferencesUiService.ActivityUiService.CreateTreeNode(activityWithReference, parentViewModel);
                case ActivityObjectReference reference:
                    return new TreeNodeViewModel<IProjectReferenceModel>(parentViewModel, reference, GetIcon(IconKeys.GetIconKey(reference.ObjectReference)));
                case ActivitySupportedContent content:
                    var contentIcon = _browserService.GetContentIcon(content.TypeName);
                    return new TreeNodeViewModel<IProjectReferenceModel>(parentViewModel, content, Utils.TryGetIcon(contentIcon));
                default:
                    throw new NotImplementedException($"Unrecognized tree node type {model.GetType()}");
            }
        }

        private void ConsumeRefreshRequests()
        {
            _hasPendingProjectRefresh = false;

            // Keyed by FilePath only to test which tracked paths are still open.
            var openDocuments = _documentService.Documents.ToDictionary(d => d.FilePath);

            // Unsaved paths survive a refresh while their document stays open, so a later save
            // still triggers a refresh; paths of closed documents are dropped.
            _modifiedUnsavedDocuments.RemoveWhere(path => !openDocuments.ContainsKey(path));

            // Every saved change is covered by the refresh now starting.
            _modifiedSavedDocuments.Clear();
        }

        private TreeNodeViewModel<IProjectReferenceModel> CreateFolderNode(TreeNodeViewModel<IProjectReferenceModel> parentViewModel, FolderNodeModel folder)
        {
            var folderNode = _workflowUiService.CreateFolderNode(parentViewModel, folder);

            // Paths absent from _expandState come back collapsed, because TryGetValue leaves the
            // out value false.
            SetExpandState(folder.Path, folderNode);

            return folderNode;
        }

        private TreeNodeViewModel<IProjectReferenceModel> CreateRootPlaceholderNode(string text)
        {
            // Placeholders have no parent, so they sit at the root of TreeItems.
            return new TreeNodeViewModel<IProjectReferenceModel>(null, new GenericPlaceholderNode(text), GetIcon("StudioProjectNode"));
        }

        private TreeNodeViewModel<IProjectReferenceModel> CreateWorkflowNode(TreeNodeViewModel<IProjectReferenceModel> parentViewModel, WorkflowNodeModel workflow)
        {
            var workflowNode = _workflowUiService.CreateWorkflowNode(parentViewModel, workflow);

            SetExpandState(workflow.Path, workflowNode);

            return workflowNode;
        }

        private IDictionary<string, bool> GetExpandState()
        {
            var result = new Dictionary<string, bool>();
            // Only the first root is scanned; a placeholder root has no children, so it yields an
            // empty map.
            var tree = TreeItems.FirstOrDefault();
            if (tree == null)
            {
                return result;
            }

            void ScanRecursive(TreeNodeViewModel<IProjectReferenceModel> parent)
            {
                foreach (var child in parent.Children)
                {
                    // Recursion follows only path nodes, so nothing below a node of another type
                    // is recorded.
                    if (child.Model is IPathNodeModel path)
                    {
                        result[path.Path] = child.IsExpanded;
                        ScanRecursive(child);
                    }
                }
            }

            ScanRecursive(tree);

            return result;
        }

        private void OnDocumentModified(object sender, DocumentEventArgs e)
        {
            // A dirty document is still being edited; only a clean state, as after saving, counts.
            if (e.Document.IsDirty)
            {
                return;
            }

            var newDocumentPath = e.Document.FilePath;
            if (_modifiedUnsavedDocuments.Contains(newDocumentPath))
            {
                _modifiedSavedDocuments.Add(newDocumentPath);
                _modifiedUnsavedDocuments.Remove(newDocumentPath);
            }

            // Runs even for untracked paths, so an empty tree or a pending project refresh can
            // also start a refresh here.
            TriggerRefreshIfNecessary();
        }

        /// <summary>
        /// Resets the object.
        /// </summary>
        public void Reset()
        {
            // Clearing the sets and flag means the cancelled OnRefresh finds no requests and
            // returns without rebuilding.
            TreeItems.Clear();
            _workflowUiService.Clear();
            _modifiedSavedDocuments.Clear();
            _modifiedUnsavedDocuments.Clear();
            // Cancelling before replacing the source lets the in-flight enumeration see its
            // cancelled token, while the new source serves later refreshes.
            _cancellationSource.Cancel();
            _hasPendingProjectRefresh = false;
            _cancellationSource = new CancellationTokenSource();
        }

        private void SetExpandState(string path, TreeNodeViewModel<IProjectReferenceModel> node)
        {
            _expandState.TryGetValue(path, out var isExpanded);
            node.IsExpanded = isExpanded;
        }

        private void TriggerRefreshIfNecessary()
        {
            // RefreshCommand must also be executable; when it is not, the request stays recorded
            // for a later trigger.
            if (ShouldRefresh() && RefreshCommand.CanExecute())
            {
                RefreshCommand.Execute();
            }
        }
    }
}
