using System.Collections.Generic;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Models.Interfaces;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Models
{
    /// <summary>
    /// A workflow file of the project and its activities that refer to objects.
    /// </summary>
    public class WorkflowNodeModel : ProjectReferenceModelBase, IPathNodeModel
    {
        public WorkflowNodeModel(FolderNodeModel parent)
        {
            Parent = parent;
        }

        public FolderNodeModel Parent { get; }

        public string Path { get; set; }

        public PathNodeStatus? Status { get; set; }

        /// <summary>True while the workflow's open document has unsaved changes.</summary>
        public bool IsDirty { get; set; }

        public IReadOnlyCollection<ActivityWithReference> Activities { get; set; }

        public override IReadOnlyCollection<IProjectReferenceModel> GetChildren(bool refresh = false) => Concat(Activities);
    }
}
