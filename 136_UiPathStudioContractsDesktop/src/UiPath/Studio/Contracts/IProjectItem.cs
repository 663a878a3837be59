using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.ProjectItems;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A node of the project tree: a file, a folder, a dependency, a service or a collection of them.
    /// </summary>
    public interface IProjectItem : ITreeModel<IProjectItem>, IValidable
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

    public static class ProjectItemExtensions
    {
        /// <summary>
        /// The item and all the nodes below it that the predicate accepts, depth first; the nodes of a
        /// rejected node are still searched.
        /// </summary>
        public static Task<IEnumerable<IProjectItem>> GetAllProjectItems(this IProjectItem root, System.Func<IProjectItem, bool> predicate)
            => Task.FromResult<IEnumerable<IProjectItem>>(root.EnumerateTreeModelItems().Where(predicate).ToList());

        /// <summary>The item itself, then all the items below it, depth first.</summary>
        public static IEnumerable<IProjectItem> EnumerateTreeModelItems(this IProjectItem item)
        {
            if (item == null)
            {
                yield break;
            }

            var pending = new Stack<IProjectItem>();
            pending.Push(item);
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                yield return current;
                foreach (var child in (current.Children ?? (IEnumerable<IProjectItem>)new IProjectItem[0]).Reverse())
                {
                    pending.Push(child);
                }
            }
        }

        /// <summary>The item and all the nodes below it that the predicate accepts, depth first.</summary>
        public static IEnumerable<IProjectItem> GetProjectItems(this IProjectItem root, System.Predicate<IProjectItem> predicate)
            => root.GetAllProjectItems(item => predicate(item)).Result;
    }
}
