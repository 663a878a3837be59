using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Windows.Media;
using UiPath.Studio.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.DataManager.ItemModels
{
    /// <summary>
    /// Represents the model for the tree items in the Data Manager 
    /// We store here each different treeDataModel for the nodes so we can use it for the filtering (Search bar)
    /// </summary>
    /// <description>UI tree nodes </description>
    public class DataManagerItemModel : ITreeModel<DataManagerItemModel> 
    {
        /// <summary>
        /// Goes through the virtual GetChildren, so subclasses with sorting also sort this view.
        /// </summary>
        public IReadOnlyCollection<DataManagerItemModel> Children => GetChildren();

        public void AddChild(DataManagerItemModel child) => _children.Add(child);

        public void AddChildren(IEnumerable<DataManagerItemModel> children) => _children.AddRange(children);

        public void ClearChildren() => _children.Clear();

        public void RemoveChild(DataManagerItemModel child) => _children.Remove(child);

        public string Name { get; set; }
        public DrawingImage Icon { get; }
        public DataManagerItemModel Parent { get; set; }

        /// <summary>
        /// The base returns the live list; refresh is ignored here.
        /// </summary>
        public virtual IReadOnlyCollection<DataManagerItemModel> GetChildren(bool refresh = false)
        {
            return _children;
        }

        /// <summary>
        /// Subclasses read this list directly to build their ordered views.
        /// </summary>
        protected List<DataManagerItemModel> _children = new List<DataManagerItemModel>(0);
                        
        /// <summary>
        /// Source model item of the tree node 
        /// </summary>
        public ModelItem SourceModelItem { get; }

        /// <summary>
        /// Used for root models that carry only a name; Icon and SourceModelItem stay null.
        /// </summary>
        public DataManagerItemModel(){}

        public DataManagerItemModel(DrawingImage icon, ModelItem sourceModelItem)
        {
            Icon = icon;
            SourceModelItem = sourceModelItem;
        }

        /// <summary>
        /// Does nothing; no fields are copied from otherItem.
        /// </summary>
        public void SyncItem(DataManagerItemModel otherItem)
        {
        }
    }
}
