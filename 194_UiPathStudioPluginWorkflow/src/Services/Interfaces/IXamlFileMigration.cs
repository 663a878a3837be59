using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// Applies the merged xaml migrations to a workflow file on disk.
    /// </summary>
    public interface IXamlFileMigration
    {
        void ApplyMigration(string fileName, XamlMigrationArgs args);
    }

    /// <summary>
    /// What a file migration changes: the assembly references to add and to remove, and the
    /// imported namespaces to remove.
    /// </summary>
    public class XamlMigrationArgs
    {
        public List<string> ImportReferenceToAdd { get; set; } = new List<string>();

        public List<string> AssemblyReferencesToRemove { get; set; } = new List<string>();

        public List<string> NamespacesToRemove { get; set; } = new List<string>();
    }
}
