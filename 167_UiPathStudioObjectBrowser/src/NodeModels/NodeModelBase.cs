/*
 * Abstract base for tree node models that holds the wrapped IObjectBase. Child handling and
 * read-only status are left to subclasses, and syncing does nothing unless it is overridden.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser.NodeModels
{
    [Serializable]
    public abstract class NodeModelBase : INodeModel
    {
        protected NodeModelBase(IObjectBase objectModelBase)
        {
            InnerModel = objectModelBase;
        }

        public abstract void AddChild(INodeModel child);
        public abstract void ClearChildren();

        public INodeModel Parent { get; set; }

        public abstract bool IsReadOnly { get; }

        public string Name
        {
            // Name has no storage of its own, so renaming a node renames the wrapped model, and
            // reading it reflects any change made to that model directly.
            get => InnerModel.Name;
            set => InnerModel.Name = value;
        }

        protected IObjectBase InnerModel { get; set; }

        public abstract IReadOnlyCollection<INodeModel> GetChildren(bool refresh = false);

        public abstract void RemoveChild(INodeModel child);

        public virtual void SyncItem(INodeModel otherItem)
        {
            //no sync for now
        }
    }
}
