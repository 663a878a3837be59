using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.Studio.WebProjects.Models
{
    /// <summary>
    /// A local project that is a copy of a web project: the web project's last snapshot and the
    /// file hashes and folders of the last sync.
    /// </summary>
    public sealed class WebProject
    {
        public string BaseUrl { get; set; }

        public ProjectDto Snapshot { get; set; }

        /// <summary>
        /// Hashes of the last sync, keyed by the file's path relative to the project folder.
        /// </summary>
        public Dictionary<string, string> OriginalFilesHash { get; set; }

        public IReadOnlyCollection<string> OriginalFolders { get; set; }

        /// <summary>
        /// The files of the web project, relative to the project folder.
        /// </summary>
        public IReadOnlyCollection<string> StudioWebFiles { get; set; }

        [JsonIgnore]
        public string LockKey { get; set; }

        [JsonIgnore]
        public string LocalProjectPath { get; set; }

        /// <summary>
        /// Null until a snapshot has been received from the server.
        /// </summary>
        [JsonIgnore]
        public string ProjectId => Snapshot?.Id;
    }

    public sealed class ProjectDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime LastModifiedTime { get; set; }
    }
}
