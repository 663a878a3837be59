using System.Collections.Generic;

namespace UiPath.Project.ProjectData
{
    /// <summary>
    /// The arguments of a project's main workflow as the project file records them.
    /// </summary>
    public class ProjectArguments
    {
        public List<ProjectInArgument> Input { get; set; }

        public List<ProjectOutArgument> Output { get; set; }
    }

    public class ProjectInArgument
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Tooltip { get; set; }

        /// <summary>
        /// The assembly-qualified name of the argument's value type.
        /// </summary>
        public string Type { get; set; }

        public bool Required { get; set; }

        public bool HasDefault { get; set; }
    }

    public class ProjectOutArgument
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Tooltip { get; set; }

        /// <summary>
        /// The assembly-qualified name of the argument's value type.
        /// </summary>
        public string Type { get; set; }
    }

    /// <summary>
    /// A workflow that the project file names as an entry point, with its arguments.
    /// </summary>
    public class EntryPoint
    {
        /// <summary>The workflow's path, relative to the project folder.</summary>
        public string FilePath { get; set; }

        public System.Guid UniqueId { get; set; }

        public List<ProjectInArgument> Input { get; set; } = new List<ProjectInArgument>();

        public List<ProjectOutArgument> Output { get; set; } = new List<ProjectOutArgument>();
    }
}
