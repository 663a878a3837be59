using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree
{
    /// <summary>
    /// Groups changed paths by folder: a group for each folder below the root that holds changes
    /// (nested as the folders are), with the paths directly in it. Paths directly in the root stay
    /// out of every group.
    /// </summary>
    public class FolderOrganizer : IFolderOrganizer
    {
        private const string FolderIconKey = "FolderIcon";

        /// <summary>The root is the deepest folder that holds all the paths.</summary>
        public Task<IReadOnlyCollection<IChangeGroup>> GetGroupsAsync(IReadOnlyCollection<string> pathList)
            => GetGroupsAsync(GetCommonFolder(pathList), pathList);

        public Task<IReadOnlyCollection<IChangeGroup>> GetGroupsAsync(string rootPath, IReadOnlyCollection<string> pathList)
        {
            var root = new FolderNode(null);
            foreach (var path in pathList ?? new string[0])
            {
                var relative = GetRelativeFolder(rootPath, path);
                if (relative == null)
                {
                    continue;
                }

                var node = root;
                foreach (var part in relative)
                {
                    node = node.GetChild(part);
                }

                node.Paths.Add(path);
            }

            IReadOnlyCollection<IChangeGroup> groups = root.Children.Values.Select(child => ToGroup(child, rootPath)).ToList();
            return Task.FromResult(groups);
        }

        private static IChangeGroup ToGroup(FolderNode node, string parentPath)
        {
            var path = Path.Combine(parentPath ?? string.Empty, node.Name);
            return new ChangeGroup
            {
                DisplayName = node.Name,
                PathDescription = path,
                IconKey = FolderIconKey,
                Paths = node.Paths.OrderBy(p => p, StringComparer.OrdinalIgnoreCase).ToList(),
                Children = node.Children.Values.Select(child => ToGroup(child, path)).ToList()
            };
        }

        /// <summary>The folder names from the root down to the path's folder; null for a path outside the root.</summary>
        private static string[] GetRelativeFolder(string rootPath, string path)
        {
            var folder = Path.GetDirectoryName(path) ?? string.Empty;
            var root = (rootPath ?? string.Empty).TrimEnd('\\', '/');
            if (!folder.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var rest = folder.Substring(root.Length);
            if (rest.Length > 0 && rest[0] != '\\' && rest[0] != '/')
            {
                return null;
            }

            return rest.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string GetCommonFolder(IReadOnlyCollection<string> pathList)
        {
            var folders = (pathList ?? new string[0]).Select(p => (Path.GetDirectoryName(p) ?? string.Empty).Split('\\', '/')).ToList();
            if (folders.Count == 0)
            {
                return string.Empty;
            }

            var common = folders[0].AsEnumerable();
            var length = folders.Min(f => f.Length);
            var count = 0;
            while (count < length && folders.All(f => string.Equals(f[count], folders[0][count], StringComparison.OrdinalIgnoreCase)))
            {
                count++;
            }

            var separator = pathList.First().Contains("\\") ? "\\" : "/";
            return string.Join(separator, common.Take(count));
        }

        private class FolderNode
        {
            public FolderNode(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public List<string> Paths { get; } = new List<string>();

            public SortedDictionary<string, FolderNode> Children { get; } = new SortedDictionary<string, FolderNode>(StringComparer.OrdinalIgnoreCase);

            public FolderNode GetChild(string name)
            {
                if (!Children.TryGetValue(name, out var child))
                {
                    child = new FolderNode(name);
                    Children.Add(name, child);
                }

                return child;
            }
        }
    }
}
