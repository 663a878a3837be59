/*
 * Base tree node for toolbox items, holding a name, a parent, a sort Order that defaults to 1 and
 * a child collection. This class never creates _children, so a derived type must assign it before
 * any child method or Children is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    public abstract class ToolboxItemModel : ITreeModel<ToolboxItemModel>
    {
        protected ICollection<ToolboxItemModel> _children;

        public String Name { get; set; }

        public ToolboxItemModel Parent { get; set; }

        public IReadOnlyCollection<ToolboxItemModel> Children { get => GetChildren(false); }

        public Int32 Order { get; set; } = 1;

        public void AddChild(ToolboxItemModel child)
        {
            _children.Add(child);
        }

        public void ClearChildren()
        {
            _children.Clear();
        }

        public void RemoveChild(ToolboxItemModel child)
        {
            _children.Remove(child);
        }

        public IReadOnlyCollection<ToolboxItemModel> GetChildren(Boolean refresh = false)
        {
            // Hands out the collection itself when it already implements IReadOnlyCollection,
            // otherwise a List copy, so callers of Children get either a live view or a snapshot
            // depending on the concrete collection.
            return (_children is IReadOnlyCollection<ToolboxItemModel> roChilds) ? roChilds : _children.ToList();
        }

        public void SyncItem(ToolboxItemModel otherItem)
        {

        }
    }
}
