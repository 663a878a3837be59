using System.Collections.Generic;
using UiPath.Project.ProjectData.Metadata;

namespace UiPath.Project.ProjectData
{
    /// <summary>
    /// The project file's design-time options: the files that a process or a library keeps out of
    /// what it publishes, what it records of each file, and whether the project uses the modern
    /// design experience.
    /// </summary>
    public class DesignOptions
    {
        public ProcessOptions ProcessOptions { get; set; } = new ProcessOptions();

        public LibraryOptions LibraryOptions { get; set; } = new LibraryOptions();

        public List<ProjectFileInfo> FileInfoCollection { get; set; } = new List<ProjectFileInfo>();

        public bool ModernBehavior { get; set; }

        /// <summary>The profile the project is designed in.</summary>
        public ProjectProfile ProjectProfile { get; set; }
    }

    public class ProcessOptions
    {
        /// <summary>Paths, relative to the project folder, of the files that are not published.</summary>
        public HashSet<string> IgnoredFiles { get; set; } = new HashSet<string>();
    }

    public class LibraryOptions
    {
        /// <summary>Paths, relative to the project folder, of the workflows that the library keeps private.</summary>
        public HashSet<string> PrivateWorkflows { get; set; } = new HashSet<string>();
    }
}
