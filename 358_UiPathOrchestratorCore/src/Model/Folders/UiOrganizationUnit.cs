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
    }
}
