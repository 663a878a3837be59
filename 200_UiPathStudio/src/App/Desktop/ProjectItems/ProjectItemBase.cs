using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Validation;
using UiPath.Studio.App.Desktop.Extensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.ProjectItems;

namespace UiPath.Studio.App.Desktop.ProjectItems
{
    /// <summary>
    /// Base for project tree nodes. It has no children by default, cannot be deleted or renamed,
    /// and has OrderNumber 100.
    /// </summary>
    public class ProjectItemBase : ValidableItem, IProjectItem
    {

        /// <summary>
        /// Stays null until GetChildren runs. AddChild, RemoveChild and ClearChildren throw a
        /// NullReferenceException if they are called before that.
        /// </summary>
        protected List<IProjectItem> _children;

        protected bool? _canModify;

        protected virtual IComparer<IProjectItem> Comparer { get; } = DefaultProjectItemComparer.Instance;

        public bool IsValid { get; set; } = true;

        protected ProjectItemBase(IProjectItem parent)
        {
            ProjectItemType = ProjectItemType.Root;
            Parent = parent;
            OrderNumber = 100;
        }

        /// <summary>
        /// Copies only the validity and the tooltip from the other item. Name, location and
        /// children are left unchanged.
        /// </summary>
        public virtual void SyncItem(IProjectItem otherItem)
        {
            IsValid = otherItem.IsValid;
            ToolTip = otherItem.ToolTip;
        }

        public virtual string Location { get; protected set; }

        public virtual ProjectItemType ProjectItemType { get; }

        public virtual double OrderNumber { get; protected set; }

        public virtual bool CanSetAsMain => false;

        public virtual string IconUri { get; }

        public string ToolTip { get; set; }

        /// <summary>
        /// Reads the cached children. It never forces a refresh.
        /// </summary>
        public IReadOnlyCollection<IProjectItem> Children => GetChildren();

        public virtual IReadOnlyCollection<IProjectItem> GetChildren(bool refresh = false)
        {
            if (_children == null || refresh)
            {
                _children = new List<IProjectItem>();
            }

            return _children;
        }

        public void AddChild(IProjectItem child)
        {
            _children.Add(child);
        }

        public void ClearChildren()
        {
            _children.Clear();
        }

        public void RemoveChild(IProjectItem child)
        {
            _children.Remove(child);
        }

        public virtual bool Delete(IProjectItem child, bool refresh = false)
        {
            return false;
        }

        public virtual Task<bool> Rename(string newName)
        {
            return Task.FromResult(false);
        }


        /// <summary>
        /// If the predicate returns false, this item is read-only.
        /// </summary>
        protected System.Predicate<string> _checkCanModify;

        /// <summary>
        /// Gets the current name of the item
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Gets the parent item of the item
        /// </summary>
        public IProjectItem Parent { get; protected set; }
        
        /// <summary>
        /// Evaluated once and then cached. Later changes to Location or the predicate do not update
        /// it. If there is no predicate, the item can be modified.
        /// </summary>
        public virtual bool CanModify
        {
            get
            {
                if (!_canModify.HasValue)
                {
                    _canModify = _checkCanModify == null || _checkCanModify(Location);
                }

                return _canModify.Value;
            }
        }

        public virtual string ProjectItemId
        {
            get;
        }

        /// <summary>Called once a view of the item is created; nothing to do by default.</summary>
        public virtual void OnCreated(IProjectService projectService)
        {
        }

        /// <summary>Called once the item's file or folder is deleted; nothing more to do by default.</summary>
        public virtual System.Threading.Tasks.Task OnAfterDelete(IProjectService projectService, bool isFolder)
            => System.Threading.Tasks.Task.CompletedTask;

        /// <summary>The opacity of the item's icon; null keeps the view's own.</summary>
        public virtual double? GetIconOpacity(IProjectService projectService) => null;

        /// <summary>The opacity of the item's name; null keeps the view's own.</summary>
        public virtual double? GetDisplayNameOpacity(IProjectService projectService) => null;

        /// <summary>Adds the item's own entries to its context menu; none by default.</summary>
        public virtual void AddActions(IProjectService projectService, ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
        }
    }
}
