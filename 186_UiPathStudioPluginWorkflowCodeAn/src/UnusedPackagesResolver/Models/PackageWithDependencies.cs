using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver.Models;

/// <summary>
/// A package of the project by its id, with the paths of the assemblies it brings.
/// </summary>
public class PackageWithDependencies
{
    public string Name { get; set; }

    public IEnumerable<string> Assemblies { get; set; }
}
