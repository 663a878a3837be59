/*
 * Rewrites the core-library assembly name inside a XAML file when a workflow moves between Legacy
 * and another target framework. Migrate reads the whole file, swaps every mscorlib reference for
 * System.Private.CoreLib or the reverse, and writes the file back. Any exception is traced and
 * swallowed, so callers never see a failure.
 */
using System;
using System.IO.Abstractions;
using UiPath.Shared;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Services;

internal sealed class WorkflowTargetFrameworkMigration : IWorkflowTargetFrameworkMigration
{
    /// <summary>
    /// The trailing quote limits matches to where an attribute value ends right after the assembly
    /// name.
    /// </summary>
    private const string LegacyMscorlib = @";assembly=mscorlib""";
    private const string PortableMscorlib = @";assembly=System.Private.CoreLib""";
    
    private readonly IFileSystem _fileSystem;

    public WorkflowTargetFrameworkMigration(IFileSystem fileSystem) => _fileSystem = fileSystem;

    public void Migrate(string fileName, TargetFramework? currentTargetFramework, TargetFramework? referencedTargetFramework)
    {
        try
        {
            if (currentTargetFramework == referencedTargetFramework)
            {
                return;
            }

            if (!currentTargetFramework.HasValue || !referencedTargetFramework.HasValue)
            {
                return;
            }
            
            // Only a migration to or from Legacy switches between the Framework and the CoreCLR runtime.
            // In all other cases the core library doesn't change, so nothing is rewritten.
            if (currentTargetFramework != TargetFramework.Legacy && referencedTargetFramework != TargetFramework.Legacy)
            {
                return;
            }
        
            var source = _fileSystem.File.ReadAllText(fileName);
            // The first argument is the framework being moved to. Example: Legacy to Windows
            // passes Windows as current, so ;assembly=mscorlib" becomes
            // ;assembly=System.Private.CoreLib".
            source = currentTargetFramework == TargetFramework.Legacy
                ? source.Replace(PortableMscorlib, LegacyMscorlib)
                : source.Replace(LegacyMscorlib, PortableMscorlib);

            _fileSystem.File.WriteAllText(fileName, source);
        }
        catch (Exception e)
        {
            e.Trace();
        }
    }
}
