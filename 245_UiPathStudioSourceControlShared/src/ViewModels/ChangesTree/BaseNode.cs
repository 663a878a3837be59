/*
 * Base tree node for the changes view. It stores a name, a parent link, tooltips and an icon key,
 * plus a status that only subclasses can set. It reports no children unless a subclass overrides
 * GetChildren.
 */
using System.Collections.Generic;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree
{
    public class BaseNode : IChangeTreeNode
    {
        /// <summary>
        /// Shared empty collection that subclasses put in place of child lists that are not set.
        /// </summary>
        protected static readonly IReadOnlyCollection<IChangeTreeNode> NoChildren = new IChangeTreeNode[0];

        public BaseNode(string name, IChangeTreeNode parent)
        {
            Parent = parent;
            Name = name;
        }

        public bool CanShowChanges { get; protected set; }

        public Status Status { get; protected set; }
        public string IconKey { get; set; }
        public string Tooltip { get; set; }
        public string StatusTooltip { get; set; }
        public string Name { get; }
        public IChangeTreeNode Parent { get; }
        public void AddChild(IChangeTreeNode child)
        {
        }

        public void ClearChildren()
        {
        }

        /// <summary>
        /// Allocates a new empty array on each call and ignores the refresh flag.
        /// </summary>
        public virtual IReadOnlyCollection<IChangeTreeNode> GetChildren(bool refresh = false)
        {
            return new IChangeTreeNode[0];
        }

        public void RemoveChild(IChangeTreeNode child)
        {
        }

        public void SyncItem(IChangeTreeNode otherItem)
        {
        }
    }
}
