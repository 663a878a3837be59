/*
 * Builds the project references tree nodes (project, folder and workflow) with icons, status
 * badges and tooltips, and keeps workflow nodes' dirty markers in step with open documents. Each
 * workflow node is remembered by its path, so document events can find it and switch its display
 * name between the plain name and the name with the "*" suffix. Document events are subscribed
 * only while the UI is visible. Each time it becomes visible, the dirty state of every open
 * document is applied again.
 */
using UiPath.Project;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Models;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Models.Interfaces;
using UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels.Interfaces;
using UiPath.Studio.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels
{
    public class WorkflowUiService : IWorkflowUiService
    {
        private readonly IDocumentService _documentService;
        private readonly IResourceIconsService _resourceIconsService;
        /// <summary>
        /// Keyed by workflow path with the dictionary's default exact, case-sensitive string
        /// comparison; a later node for the same path replaces the earlier one, and Clear empties
        /// the map without touching nodes already built.
        /// </summary>
        private Dictionary<string, TreeNodeViewModel<IProjectReferenceModel>> _workflowNodes =
            new Dictionary<string, TreeNodeViewModel<IProjectReferenceModel>>();

        public WorkflowUiService(ICommandFactory commandFactory, IDocumentService documentService, IResourceIconsService resourceIconsService)
        {
            // The command wraps OpenInDesigner, which reads _documentService only when executed,
            // so assigning the fields afterwards is fine.
            OpenInDesignerCommand = commandFactory.CreateTaskCommand<WorkflowNodeModel>(OpenInDesigner);
            _documentService = documentService;
            _resourceIconsService = resourceIconsService;
        }

        public const string DirtyIndicator = "*";

        internal bool IsVisible { get; private set; }

        internal async Task OpenInDesigner(WorkflowNodeModel model)
        {
            var path = model.Path;
            await _documentService.OpenAsync(new OpenInformation(){Path = path});
        }

        public void Clear()
        {
            _workflowNodes.Clear();
        }

        /// <summary>
        /// Returns null for a null or empty key, and also when no icon service was supplied, so
        /// badges and node icons can end up null.
        /// </summary>
        protected DrawingImage GetIcon(string iconKey)
        {
            if (string.IsNullOrEmpty(iconKey))
                return null;

            return _resourceIconsService?.GetDrawingImageFromKey(iconKey);
        }

        public TreeNodeViewModel<IProjectReferenceModel> CreateFolderNode(TreeNodeViewModel<IProjectReferenceModel> parentViewModel, FolderNodeModel folder)
        {
            var node = new TreeNodeViewModel<IProjectReferenceModel>(parentViewModel, folder, GetIcon("FolderIcon"));
            SetBadges(node, folder.Status);
            SetTooltip(node, folder.Status, Resources.ProjectReference_AllChildrenValid_FolderTooltip, Resources.ProjectReference_SomeChildrenValid_FolderTooltip, Resources.ProjectReference_NoChildrenValid_FolderTooltip);

            return node;
        }

        public TreeNodeViewModel<IProjectReferenceModel> CreateProjectNode(ProjectNodeModel project)
        {
            var node = new TreeNodeViewModel<IProjectReferenceModel>(null, project, GetIcon("StudioProjectNode"));
            SetBadges(node, project.Status);
            SetTooltip(node, project.Status, Resources.ProjectReference_AllChildrenValid_ProjectTooltip, Resources.ProjectReference_SomeChildrenValid_ProjectTooltip, Resources.ProjectReference_NoChildrenValid_ProjectTooltip);

            return node;
        }

        public TreeNodeViewModel<IProjectReferenceModel> CreateWorkflowNode(TreeNodeViewModel<IProjectReferenceModel> parentViewModel, WorkflowNodeModel workflow)
        {
            var node = new TreeNodeViewModel<IProjectReferenceModel>(parentViewModel, workflow, GetIcon("XamlFileIcon"));
            InitDisplayName(workflow, node);
            return node;
        }

        public IAsyncCommand<WorkflowNodeModel> OpenInDesignerCommand { get; }

        /// <summary>
        /// Only workflow nodes get an Open button; any other model yields an empty sequence.
        /// </summary>
        public IEnumerable<ActionControlDescription> EnumerateActions(IProjectReferenceModel item)
        {
            if (!(item is WorkflowNodeModel))
                yield break;

            yield return new ButtonDescription
            {
                Command = OpenInDesignerCommand, CommandParameter = (WorkflowNodeModel)item,
                Label = Resources.Open,
                IconBrush = _resourceIconsService.GetBrushFromKey("OpenIcon"),
                AutomationId = "ObjectBrowser_OpenInDesigner",
            };
        }

        public void NotifyUiVisiblityChanged(bool isVisible)
        {
            IsVisible = isVisible;
            if (isVisible)
            {
                // Subscribing before the catch-up loop means modifications that arrive after the
                // loop are still handled.
                AttachEvents();

                foreach (var document in _documentService.Documents)
                {
                    UpdateDirtyStatus(document);
                }
            }
            else
            {
                DetachEvents();
            }
        }

        public void UpdateDirtyStatus(IDocument document)
        {
            // Documents without a file path cannot be matched to a node and are ignored.
            if (document == null || document.FilePath == null)
                return;

            if (_workflowNodes.TryGetValue(document.FilePath, out var node))
            {
                SetDirtyStatus(document.IsDirty, node);
            }
        }

        private void AttachEvents()
        {
            // Detaching first means repeated visible notifications leave a single subscription of
            // each handler instead of stacking them.
            DetachEvents();
            _documentService.DocumentModified += OnDocumentModified;
            _documentService.DocumentClosed += OnDocumentClosed;
        }

        private void DetachEvents()
        {
            _documentService.DocumentModified -= OnDocumentModified;
            _documentService.DocumentClosed -= OnDocumentClosed;
        }

        private void InitDisplayName(WorkflowNodeModel workflow, TreeNodeViewModel<IProjectReferenceModel> node)
        {
            // Registered before the dirty check so that later document events can find this node
            // by path.
            _workflowNodes[workflow.Path] = node;
            var document = _documentService.Documents.FirstOrDefault(d => d.FilePath.IsPathEqual(workflow.Path));
            // No matching open document counts as not dirty, so the node keeps its plain name.
            if (document?.IsDirty ?? false)
            {
                SetDirtyStatus(true, node);
            }

            SetBadges(node, workflow.Status);
            SetWorkflowNodeTooltip(node);
        }

        private Task OnDocumentClosed(object sender, DocumentEventArgs e)
        {
            // A closed document is shown as clean whatever its unsaved state was, and the status
            // tooltip is restored.
            if (e.Document?.FilePath != null && _workflowNodes.TryGetValue(e.Document.FilePath, out var node))
            {
                SetDirtyStatus(false, node);
            }

            // The handler has no asynchronous work, so it returns an already completed task.
            return Task.CompletedTask;
        }

        private void OnDocumentModified(object sender, DocumentEventArgs e)
        {
            UpdateDirtyStatus(e.Document);
        }

        private void SetBadges(TreeNodeViewModel<IProjectReferenceModel> node, PathNodeStatus? status)
        {
            // A null status, or any value other than AllValid and SomeValid, gets the empty gray
            // dot. Add appends, so calling this twice on one node gives it two badges.
            switch (status)
            {
                case PathNodeStatus.AllValid:
                    node.Badges.Add(GetIcon("BlueDotIcon"));
                    break;
                case PathNodeStatus.SomeValid:
                    node.Badges.Add(GetIcon("GrayDotIcon"));
                    break;
                default:
                    node.Badges.Add(GetIcon("EmptyGrayDotIcon"));
                    break;
            }
        }

        private void SetDirtyStatus(bool isDirty, TreeNodeViewModel<IProjectReferenceModel> node)
        {
            // Only workflow models carry a dirty flag. When the flag already matches, the name and
            // tooltip are left alone.
            if (!(node.Model is WorkflowNodeModel model))
                return;
            if (model.IsDirty == isDirty)
                return;

            model.IsDirty = isDirty;

            // Example: a workflow named Main.xaml becomes "Main.xaml *" when dirty and goes back
            // to "Main.xaml" when clean.
            node.DisplayName = isDirty ? $"{node.Model.Name} {DirtyIndicator}" : node.Model.Name;
            SetWorkflowNodeTooltip(node);
        }

        private void SetTooltip(TreeNodeViewModel<IProjectReferenceModel> node, PathNodeStatus? status, string allValidTooltip, string someValidTooltip, string noValidTooltip)
        {
            // A null status falls through to the no-valid tooltip.
            switch (status)
            {
                case PathNodeStatus.AllValid:
                    node.Tooltip = allValidTooltip;
                    break;
                case PathNodeStatus.SomeValid:
                    node.Tooltip = someValidTooltip;
                    break;
                default:
                    node.Tooltip = noValidTooltip;
                    break;
            }
        }

        private void SetWorkflowNodeTooltip(TreeNodeViewModel<IProjectReferenceModel> node)
        {
            if (!(node?.Model is WorkflowNodeModel model))
                return;

            // The dirty-document tooltip overrides the status tooltip; once the flag clears, the
            // status-based tooltip is set again.
            if (model.IsDirty == true)
                node.Tooltip = Resources.ProjectReference_DirtyDocument;
            else
                SetTooltip(node, model.Status, Resources.ProjectReference_AllChildrenValid_WorkflowTooltip, Resources.ProjectReference_SomeChildrenValid_WorkflowTooltip, Resources.ProjectReference_NoChildrenValid_WorkflowTooltip);
        }
    }
}
