using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.ProjectItems;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A node of the project tree: a file, a folder, a dependency, a service or a collection of them.
    /// </summary>
    public interface IProjectItem : ITreeModel<IProjectItem>
    {
        string Name { get; }

        /// <summary>The path the node stands for; empty for nodes that have none.</summary>
        string Location { get; }

        IProjectItem Parent { get; }

        ProjectItemType ProjectItemType { get; }

        /// <summary>Nodes of one parent are sorted by this number, then by name.</summary>
        double OrderNumber { get; }

        bool IsValid { get; set; }

        string ToolTip { get; set; }

        /// <summary>The key of the node's icon.</summary>
        string IconUri { get; }

        bool CanSetAsMain { get; }

        /// <summary>Whether the node may be renamed, moved or deleted.</summary>
        bool CanModify { get; }

        string ProjectItemId { get; }

        IReadOnlyCollection<IProjectItem> Children { get; }

        /// <summary>Removes the child node; false when this node does not delete children.</summary>
        bool Delete(IProjectItem child, bool refresh = false);

        /// <summary>Renames the node; false when it cannot be renamed.</summary>
        Task<bool> Rename(string newName);
    }
}
