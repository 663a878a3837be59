using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.ProjectItems
{
    /// <summary>
    /// Base of the project tree's node view models: a node of the tree over the project's items, with
    /// the node's model, its icon and its opacity, its context menu (built on first use), and what it
    /// does when opened, renamed, deleted or dropped on (nothing by default).
    /// </summary>
    public abstract class ProjectItemViewModelBase : TreeNodeViewModel<IProjectItem>
    {
        protected IProjectService _projectService;
        private readonly IResourceIconsService _resourceIconsService;
        private double _iconOpacity = 1;
        private DrawingImage _icon;

        /// <param name="icon">The node's icon as the generic tree node holds it (see <see cref="TreeNodeViewModel{T}.Icon"/>).</param>
        protected ProjectItemViewModelBase(ProjectItemViewModelBase parent, ProjectItemBase model, IProjectService projectService, object icon = null, IResourceIconsService resourceIconsService = null)
            : base(parent, model, icon)
        {
            _projectService = projectService;
            _resourceIconsService = resourceIconsService;
        }

        public new ProjectItemViewModelBase Parent => base.Parent as ProjectItemViewModelBase;

        public new ProjectItemBase Model => base.Model as ProjectItemBase;

        protected override string DefaultDisplayName => Model?.Name;

        public double IconOpacity
        {
            get => _iconOpacity;
            set => SetIfChanged(value, ref _iconOpacity);
        }

        public new DrawingImage Icon
        {
            get => _icon;
            protected set => SetIfChanged(value, ref _icon);
        }


        public virtual Task UpdateIsDistinct() => Task.CompletedTask;

        public override Task UpdateIconAsync()
        {
            Icon = GetIcon();
            return Task.CompletedTask;
        }

        public override Task UpdateDisplayNameOpacity() => Task.CompletedTask;

        public virtual bool CanAcceptDrop(ProjectItemViewModelBase draggedObject) => false;

        public virtual Task AcceptDrop(IEnumerable<ProjectItemViewModelBase> droppedObjects) => Task.CompletedTask;

        public virtual bool CanAcceptDropFiles(string[] draggedFiles) => false;

        public virtual Task AcceptDropFiles(string[] droppedFiles, bool allowDuplicates = false) => Task.CompletedTask;

        protected override void AddMenuItems(ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
        }

        protected new virtual DrawingImage GetIcon() => GetIcon(Model.IconUri);

        /// <summary>The icon under the key; null when there is no key or no such icon.</summary>
        protected new DrawingImage GetIcon(string iconUri)
            => string.IsNullOrEmpty(iconUri) ? null : _resourceIconsService?.GetDrawingImageFromKey(iconUri);
    }
}
