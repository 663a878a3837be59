using System.Collections.Generic;
using UiPath.Studio.Orchestrator.Common.Models;

namespace UiPath.Studio.Orchestrator.Folders.Models
{
    /// <summary>
    /// A folder of the server, and the assets, queues and processes read for it (only for the
    /// current folder).
    /// </summary>
    public class FolderResource : IResource
    {
        public long Id { get; set; }

        public string DisplayName { get; set; }

        /// <summary>The folder's path from the top folder, parts separated by slashes.</summary>
        public string FullyQualifiedName { get; set; }

        public string Description { get; set; }

        /// <summary>False for a folder that the user sees only as the parent of folders of their own.</summary>
        public bool IsSelectable { get; set; } = true;

        public string Name => DisplayName;

        public string FolderPath => FullyQualifiedName;

        public IList<AssetResource> Assets { get; set; }

        public IList<QueueResource> Queues { get; set; }

        public IList<ProcessResource> Processes { get; set; }
    }

    public class AssetResource : IResource
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string FolderPath { get; set; }
    }

    public class QueueResource : IResource
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string FolderPath { get; set; }
    }

    public class ProcessResource : IResource
    {
        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>The package that the process runs.</summary>
        public string ProcessKey { get; set; }

        public string ProcessVersion { get; set; }

        public string FolderPath { get; set; }
    }
}
