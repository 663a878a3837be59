using System.Collections.Generic;

namespace UiPath.Studio.WebProjects.Models
{
    /// <summary>
    /// The local folders of web projects and solutions, by their ids.
    /// </summary>
    public sealed class WebResourcesMap
    {
        public Dictionary<string, string> ProjectPathsMap { get; set; } = new Dictionary<string, string>();

        public Dictionary<string, string> SolutionPathsMap { get; set; } = new Dictionary<string, string>();
    }
}
