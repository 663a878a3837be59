/*
 * Holds library project options. Source inclusion and expression compilation default to on,
 * compiler V2 defaults to off, and the category list starts empty, not null.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Project.Settings
{
    internal class LibraryProjectSettings
    {
        public bool IncludeSourcesByDefault { get; set; } = true;
        public bool CompileExpressions { get; set; } = true;
        public bool UseCompilerV2 { get; set; }
        public IList<string> DefaultActivitiesRootCategories { get; set; } = new List<string>();
    }
}
