/*
 * Wraps a ContentModel as a leaf in the node-model tree. It keeps its parent object node and
 * reports itself read-only. Adding, removing, clearing and syncing children all do nothing, so
 * GetChildren keeps returning the same empty list.
 */
using System.Collections.Generic;
using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser.NodeModels
{
    public class ContentNodeModel : NodeModelBase, IContentModel
    {
        private readonly List<INodeModel> _children = new List<INodeModel>();

        public ContentNodeModel(ContentModel model, IObjectNodeModel parent)
            : base(model)
        {
            Parent = parent;
        }

        public override void AddChild(INodeModel child)
        {
            //noop
        }

        public override void ClearChildren()
        {
            //noop
        }

        public override IReadOnlyCollection<INodeModel> GetChildren(bool refresh = false)
        {
            // The refresh flag is ignored, and the list is never filled because it is private and
            // no member adds to it.
            return _children;
        }

        public override bool IsReadOnly => true;

        public override void RemoveChild(INodeModel child)
        {
            //noop
        }

        public override void SyncItem(INodeModel otherItem)
        {
            //noop
        }
    }
}
