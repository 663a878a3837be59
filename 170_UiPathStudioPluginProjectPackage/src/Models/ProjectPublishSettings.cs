using System.Collections.Generic;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Contracts.Publish.Interfaces;

namespace UiPath.Studio.Plugin.ProjectPackager.Publish.Models
{
    /// <summary>
    /// The settings of a publish that the wizard's pages fill in.
    /// </summary>
    public class ProjectPublishSettings
    {
        /// <summary>
        /// Publishes the object library's applications; null when the project has none.
        /// </summary>
        public IObjectPublisher ObjectPublisher { get; set; }

        /// <summary>
        /// Extra files that go into the package.
        /// </summary>
        public List<NugetFileGroup> NugetFileGroups { get; set; } = new List<NugetFileGroup>();
    }
}
