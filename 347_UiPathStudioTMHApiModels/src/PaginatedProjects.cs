using System.Collections.Generic;

namespace UiPath.Studio.TMHApi.Models
{
    /// <summary>
    /// One page of a project search
    /// </summary>
    public sealed class PaginatedProjects
    {
        public List<Project> Projects { get; set; }

        public int Page { get; set; }

        public int Total { get; set; }
    }
}
