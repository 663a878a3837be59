/*
 * Describes one top-level Project Explorer node together with the context-menu operations it
 * offers.
 */
using System.Diagnostics.CodeAnalysis;
namespace UiPath.Automation.Plugin.Shell.Satellite.Models
{

    [ExcludeFromCodeCoverage]
	public sealed class ProjectExplorerMenuItemDescription
	{
		public int Index { get; set; }
		public string Label { get; set; }
		public ProjectExplorerMenuItemOperationDescription[] Children { get; set; }
	}
}
