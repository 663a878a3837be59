using System;

namespace UiPath.Project.ProjectData.Metadata
{
    /// <summary>
    /// What the project file keeps about one of the project's files.
    /// </summary>
    public class ProjectFileInfo : ICloneable
    {
        /// <summary>The file's path, relative to the project folder.</summary>
        public string FileName { get; set; }

        public object Clone() => MemberwiseClone();
    }
}
