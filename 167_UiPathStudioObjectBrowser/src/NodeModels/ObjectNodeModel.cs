/*
 * Tree node that wraps an ObjectModel and loads its children on demand from an injected children
 * factory. The first GetChildren call, or a call with refresh set, asks the factory for child
 * nodes, filters them through IsVisibleChild when one is set, and caches the result in _children.
 * AddChild, RemoveChild and ClearChildren only edit that cache. The library source is taken from
 * the parent at construction and decides read-only state, while equality rests on Reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser.NodeModels
{
    [Serializable]
    public sealed class ObjectNodeModel : NodeModelBase, IObjectNodeModel, IEquatable<ObjectNodeModel>
    {
        private List<IObjectNodeModel> _children;
        public IObjectBrowserChildrenFactory ChildrenFactory { get; }
        /// <summary>
        /// A node with no source counts as read-only.
        /// </summary>
        public override bool IsReadOnly => Source?.ReadOnly ?? true;
        public LibrarySourceModel Source { get; set; }
        public string FolderPath { get; set; }

        public ObjectNodeModel(IObjectBrowserChildrenFactory childrenFactory, ObjectModel model, IObjectNodeModel parent)
            : base(model)
        {
            Parent = parent;
            // Child nodes inherit the parent's library source. A node built with a null parent
            // starts with a null Source until one is assigned.
            Source = parent?.Source;
            ChildrenFactory = childrenFactory;
        }

        public ObjectModel GetObjectModel()
        {
            return ObjectModel;
        }

        /// <summary>
        /// Throws NotSupportedException if the base model is not an ObjectModel, and every wrapped
        /// property below goes through this.
        /// </summary>
        private ObjectModel ObjectModel => InnerModel as ObjectModel ?? throw new NotSupportedException();

        public string Id
        {
            get => ObjectModel.Id;
            set => ObjectModel.Id = value;
        }

        public string Type
        {
            get => ObjectModel.Type;
            set => ObjectModel.Type = value;
        }

        public string ParentRef
        {
            get => ObjectModel.ParentRef;
            set => ObjectModel.ParentRef = value;
        }

        public string Reference
        {
            get => ObjectModel.Reference;
            set => ObjectModel.Reference = value;
        }

        public string Description
        {
            get => ObjectModel.Description;
            set => ObjectModel.Description = value;
        }

        public Func<ObjectModel, bool> IsVisibleChild { get; set; }

        /// <summary>
        /// Before the children are first loaded there is no cache, so the child is silently
        /// dropped. A child that is not an ObjectNodeModel throws.
        /// </summary>
        public override void AddChild(INodeModel child)
        {
            _children?.Add((child as ObjectNodeModel) ?? throw new NotSupportedException(child.GetType().ToString()));
        }

        public override void ClearChildren()
        {
            _children?.Clear();
        }

         public delegate ObjectNodeModel Factory(ObjectModel model, ObjectNodeModel parent = null);

        /// <summary>
        /// The filter is applied only when the cache is rebuilt, so a later change to
        /// IsVisibleChild has no effect until a refresh. Example: with a filter accepting only Type
        /// "Screen", three factory nodes of which one is a Screen leave a cache of one node.
        /// </summary>
        public override IReadOnlyCollection<INodeModel> GetChildren(bool refresh = false)
        {
            Func<IReadOnlyCollection<IObjectNodeModel>, IReadOnlyCollection<IObjectNodeModel>> filterAccordingToIsVisibleCb = s => s;
            if (IsVisibleChild != null)
            {
                filterAccordingToIsVisibleCb = filteredChildren => filteredChildren?.Where(a => IsVisibleChild(a?.GetObjectModel())).ToList();
            }
            
            if (_children == null || refresh)
            {
                _children = filterAccordingToIsVisibleCb.Invoke(ChildrenFactory.GetChildren(this)).ToList();
            }
            return _children;
        }

        public void RemoveChild(ObjectNodeModel child)
        {
            _children?.Remove(child);
        }

        public void SyncItem(ObjectNodeModel otherItem)
        {
            Name = otherItem.Name;
        }

        /// <summary>
        /// Depth-first, pre-order walk over all descendants, excluding this node. Each visited node
        /// loads its own children from the factory if they are not cached yet, so this can fetch
        /// the whole subtree.
        /// </summary>
        public IReadOnlyCollection<IObjectNodeModel> GetAllChildren()
        {
            var allChildren = new List<ObjectNodeModel>();
            VisitChildren(this, allChildren);
            return allChildren;
        }

        private void VisitChildren(ObjectNodeModel node, List<ObjectNodeModel> allChildren)
        {
            var children = node?.GetChildren()?.Cast<ObjectNodeModel>();

            if (children != null)
            {
                foreach (var child in children)
                {
                    WalkThrough(child, allChildren);
                }
            }
        }

        private void WalkThrough(ObjectNodeModel node, List<ObjectNodeModel> allChildren)
        {
            if (node == null)
            {
                return;
            }

            allChildren.Add(node);
            VisitChildren(node, allChildren);
        }

        public override void RemoveChild(INodeModel child)
        {
            _children?.Remove((child as ObjectNodeModel) ?? throw new NotSupportedException(child.GetType().ToString()));
        }

        /// <summary>
        /// A node with a null Reference equals nothing, not even itself. Two distinct nodes with
        /// the same Reference are equal.
        /// </summary>
        public bool Equals(ObjectNodeModel other)
        {
            if (Reference == null)
            {
                return false;
            }

            return Reference == other?.Reference;
        }

        public override bool Equals(object obj) => Equals(obj as ObjectNodeModel);

        /// <summary>
        /// Stays consistent with Equals: equal references hash alike, and a node without a
        /// Reference falls back to the base hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Reference != null ? Reference.GetHashCode() : base.GetHashCode();
        }
    }
}
