// Stand-in for the activities contracts: a package's workflow XAML migration, which names the
// namespaces and assembly references the designer takes out of (or puts into) a workflow file.
using System.Collections.Generic;

namespace UiPath.Activities.Contracts
{
    public abstract class XamlMigration
    {
        public abstract IEnumerable<string> NamespacesToRemove { get; }

        public abstract IEnumerable<string> NamespacesToAdd { get; }

        public abstract IEnumerable<string> AssemblyReferencesToRemove { get; }
    }
}
