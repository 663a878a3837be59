using System;

namespace UiPath.Project.ProjectData
{
    /// <summary>
    /// What the project file keeps for publishing: the package's icon.
    /// </summary>
    public class PublishData
    {
        public Uri IconUrl { get; set; }
    }
}
