using System.Collections.Generic;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Models.Interfaces;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Models
{
    /// <summary>
    /// A folder of the project that holds workflows with object references (directly or in its subfolders).
    /// </summary>
    public class FolderNodeModel : ProjectReferenceModelBase, IPathNodeModel
    {
        public string Path { get; set; }

        public PathNodeStatus? Status { get; set; }

        public IReadOnlyCollection<FolderNodeModel> Folders { get; set; }

        public IReadOnlyCollection<WorkflowNodeModel> Workflows { get; set; }

        public override IReadOnlyCollection<IProjectReferenceModel> GetChildren(bool refresh = false) => Concat(Folders, Workflows);
    }

    /// <summary>
    /// The project: the root folder of the project references tree, named after the project.
    /// </summary>
    public class ProjectNodeModel : FolderNodeModel
    {
    }
}
