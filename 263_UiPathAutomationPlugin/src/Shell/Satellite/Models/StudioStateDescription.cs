using System.Diagnostics.CodeAnalysis;

namespace UiPath.Automation.Plugin.Shell.Satellite.Models
{
    /// <summary>
    /// A description of the studio state readable.
    /// </summary>
    public sealed class StudioStateDescription
    {
        /// <summary>
        /// The profile of the Studio (e.g.: Business).
        /// </summary>
        public string Profile { get; set; }

        /// <summary>
        /// Flag indicating if Studio is busy or has not finished loading yet.
        /// </summary>
        public bool IsBusy { get; set; }

        /// <summary>
        /// A description of the currently open project. When no project is opened this property is NULL.
        /// </summary>
        public ProjectDescription CurrentProject { get; set; }
    }
}
