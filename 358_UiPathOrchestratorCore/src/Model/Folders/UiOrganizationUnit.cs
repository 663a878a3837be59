using System;
using Abp.Organizations;

namespace UiPath.Orchestrator.Core.Model.Folders
{
    /// <summary>
    /// A folder of a tenant.
    /// </summary>
    public class UiOrganizationUnit : OrganizationUnit
    {
        /// <summary>
        /// The folder's lasting identifier; its system buckets are named by it.
        /// </summary>
        public Guid Key { get; set; }

        /// <summary>
        /// The folder's path from the root, its ancestors' names joined by slashes.
        /// </summary>
        public string FullyQualifiedName { get; set; }

        /// <summary>
        /// The user whose personal workspace this folder is; null for other folders.
        /// </summary>
        public long? OwnerId { get; set; }

        /// <summary>
        /// The path of the folder's parent ("A/B" for "A/B/C"); null for a folder at the first
        /// level.
        /// </summary>
        public static string GetParentPath(string path)
        {
            var index = path?.LastIndexOf('/') ?? -1;
            return index < 0 ? null : path.Substring(0, index);
        }

        /// <summary>
        /// The path below the given parent ("C" for "A/B/C" under "A/B"); the whole path when the
        /// parent is null.
        /// </summary>
        public static string GetRelativePath(string path, string parentPath)
        {
            return parentPath == null ? path : path.Substring(parentPath.Length + 1);
        }
    }
}
