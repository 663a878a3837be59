// Stand-in for the activities contracts: a package's workflow XAML migration, which names the
// namespaces and assembly references the designer takes out of (or puts into) a workflow file, and
// the assembly attribute that names a package's migration class.
using System.Collections.Generic;

namespace UiPath.Activities.Contracts
{
    public abstract class XamlMigration
    {
        public abstract IEnumerable<string> NamespacesToRemove { get; }

        public abstract IEnumerable<string> NamespacesToAdd { get; }

        public abstract IEnumerable<string> AssemblyReferencesToRemove { get; }

        /// <summary>Assembly references to add besides those of the added namespaces; null for none.</summary>
        public virtual IEnumerable<string> AssemblyReferencesToAdd => null;
    }

    /// <summary>Names the package's XamlMigration class (created through its parameterless constructor).</summary>
    [System.AttributeUsage(System.AttributeTargets.Assembly)]
    public sealed class XamlMigrationAttribute : System.Attribute
    {
        public XamlMigrationAttribute(System.Type entryPoint) => EntryPoint = entryPoint;

        public System.Type EntryPoint { get; }
    }
}
