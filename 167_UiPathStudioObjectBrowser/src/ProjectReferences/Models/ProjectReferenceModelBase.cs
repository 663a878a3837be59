using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Models.Interfaces;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Models
{
    /// <summary>
    /// Base of the project references tree's nodes. The tree is rebuilt from the project on each refresh, so a
    /// node's children are the ones it was built with (the tree view does not add or remove them).
    /// </summary>
    public abstract class ProjectReferenceModelBase : IProjectReferenceModel
    {
        public string Name { get; set; }

        public virtual IReadOnlyCollection<IProjectReferenceModel> GetChildren(bool refresh = false) => new IProjectReferenceModel[0];

        public void AddChild(IProjectReferenceModel child)
        {
        }

        public void RemoveChild(IProjectReferenceModel child)
        {
        }

        public void ClearChildren()
        {
        }

        public void SyncItem(IProjectReferenceModel otherItem)
        {
        }

        public override string ToString() => Name;

        protected static IReadOnlyCollection<IProjectReferenceModel> Concat(params IEnumerable<IProjectReferenceModel>[] children)
            => children.Where(c => c != null).SelectMany(c => c).ToList();
    }
}
