/*
 * Holds the name and file path of the currently open project.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
namespace UiPath.Automation.Plugin.Shell.Satellite.Models
{
	public sealed class ProjectDescription
	{
		public string Name { get; set; }
		
		public string Path { get; set; }
	}
}
