/*
 * Describes one context-menu operation of a Project Explorer node, with its enabled and visible
 * state.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Automation.Plugin.Shell.Satellite.Models
{
    [ExcludeFromCodeCoverage]
    public sealed class ProjectExplorerMenuItemOperationDescription
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsVisible { get; set; }
    }
}
