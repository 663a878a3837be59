/*
 * Collects XAML migrations declared by loaded assemblies and applies them to an ActivityBuilder,
 * an Activity or a XAML file. LoadMigrations instantiates the entry point each assembly names
 * through XamlMigrationAttribute. It then merges all loaded migrations into shared lists:
 * namespaces to remove, import references to add and assembly references to remove. The
 * ApplyMigration overloads only read those lists, so they have an effect only after LoadMigrations
 * has run. Calling LoadMigrations again appends to the lists rather than rebuilding them. For
 * in-memory workflows, assembly references are migrated before namespace imports, and each step
 * traces and swallows its own failures.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UiPath.Activities.Contracts;
using UiPath.Shared;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Workflow.Shared.AssemblyHandling;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using Activity = System.Activities.Activity;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class XamlMigrationService : MarshalByRefServiceBase, IXamlMigrationService, IXamlMigrationServiceProxy
    {
        /// <summary>
        /// These assembly names go on the removal list unless some migration adds them. The
        /// consolidation assert flags any import reference that names one of them.
        /// </summary>
        private static readonly List<string> _assemblyReferencesBlacklist = new List<string> { "System.Runtime.WindowsRuntime" };

        private readonly IXamlFileMigration _xamlFileMigration;

        /// <summary>
        /// Migration instances from every container passed to LoadMigrations. They are kept across
        /// calls, so each consolidation sees all of them again.
        /// </summary>
        private List<XamlMigration> _loadedMigrations = new List<XamlMigration>();
        private List<string> _namespacesToRemove = new List<string>();
        private List<string> _assemblyReferencesToRemove = new List<string>();
        /// <summary>
        /// Each entry pairs an assembly short name with a namespace to import. Entries that come
        /// from AssemblyReferencesToAdd carry only the assembly, with Namespace left null.
        /// </summary>
        private List<ImportReference> _importReferenceToAdd = new List<ImportReference>();

        public XamlMigrationService(IXamlFileMigration xamlFileMigration) => _xamlFileMigration = xamlFileMigration;

        public void ApplyMigration(ActivityBuilder activityBuilder)
        {
            MigrateAssemblyReferences(activityBuilder);
            MigrateNamespaces(activityBuilder);
        }

        public void ApplyMigration(Activity activity)
        {
            MigrateAssemblyReferences(activity);
            MigrateNamespaces(activity);
        }

        public void ApplyMigration(string fileName)
        {
            // The file migration receives only the assembly names of the import references, not
            // their namespaces, together with the shared removal lists themselves rather than
            // copies.
            _xamlFileMigration.ApplyMigration(fileName, new XamlMigrationArgs()
            {
                ImportReferenceToAdd = _importReferenceToAdd.Select(r => r.Assembly).ToList(),
                AssemblyReferencesToRemove = _assemblyReferencesToRemove,
                NamespacesToRemove = _namespacesToRemove
            });
        }
        
        /// <summary>
        /// Exposes the live list, so callers see entries added by later LoadMigrations calls.
        /// </summary>
        public IEnumerable<ImportReference> ImportReferences => _importReferenceToAdd;

        public void LoadMigrations(IAssemblyContainer assemblyContainer)
        {
            foreach (var assemblyInfo in assemblyContainer.Assemblies)
            {
                LoadMigrationData(assemblyInfo);
            }

            ConsolidateMigrations();
        }

        private void ConsolidateMigrations()
        {
            // A namespace that any migration adds is never removed, with names compared ignoring
            // case. For example, adds {"A.B"} and removes {"a.b", "C"} leave only "C" to remove.
            var namespacesToAdd = _loadedMigrations.SelectMany(xm => xm.NamespacesToAdd).Distinct(StringComparer.InvariantCultureIgnoreCase);
            _namespacesToRemove.AddRange(_loadedMigrations.SelectMany(xm => xm.NamespacesToRemove).Distinct(StringComparer.InvariantCultureIgnoreCase).Except(namespacesToAdd, StringComparer.InvariantCultureIgnoreCase));

            // Each added namespace becomes an import reference tied to the short name of the
            // assembly that defines the migration type. Importing the namespace therefore also
            // adds a reference to that assembly.
            _importReferenceToAdd.AddRange(
                _loadedMigrations.SelectMany(x => x.NamespacesToAdd.Select(n => new ImportReference () { Assembly = AssemblyNameCache.GetCachedShortName(x.GetType().Assembly), Namespace = n})));
            // A null AssemblyReferencesToAdd is treated as empty, and these entries add an
            // assembly without any namespace.
            _importReferenceToAdd.AddRange(_loadedMigrations.SelectMany(x => (x.AssemblyReferencesToAdd ?? Enumerable.Empty<string>())).Select(n => new ImportReference() { Assembly = n }));
            //ensure no conflict is in place
            Trace.Assert(!_importReferenceToAdd.Any(ir => _assemblyReferencesToRemove.Union(_assemblyReferencesBlacklist).Contains(ir.Assembly, StringComparer.InvariantCultureIgnoreCase)), "There is a conflict in the xaml migration.");

            // This is built after the import references, so an assembly that any import reference
            // names is dropped from the removal list. The blacklist joins the migrations' removals
            // before that filter.
            _assemblyReferencesToRemove.AddRange(_loadedMigrations.SelectMany(xm => xm.AssemblyReferencesToRemove).Union(_assemblyReferencesBlacklist).Distinct(StringComparer.InvariantCultureIgnoreCase)
                .Except(_importReferenceToAdd.Select(ar => ar.Assembly), StringComparer.InvariantCultureIgnoreCase));
        }

        private void LoadMigrationData(IAssemblyInfo assemblyInfo)
        {
            // Assemblies without XamlMigrationAttribute, or whose attribute has no entry point,
            // contribute no migration.
            var migrationEntryPoint = assemblyInfo.Assembly.GetCustomAttribute<XamlMigrationAttribute>()?.EntryPoint;
            if (migrationEntryPoint == null)
            {
                return;
            }

            try
            {
                // An entry point that does not produce a XamlMigration is skipped silently. A
                // constructor that throws is traced and skipped, so one failing assembly does not
                // stop the others from loading.
                if (!(Activator.CreateInstance(migrationEntryPoint) is XamlMigration migration))
                {
                    return;
                }

                _loadedMigrations.Add(migration);
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        
        /// <summary>
        /// Accepts either an ActivityBuilder or an Activity, since both are handed to
        /// TextExpression as objects. The namespaces to add are the distinct non-null namespaces of
        /// the import references, which drops assembly-only entries. Failures are traced and
        /// swallowed.
        /// </summary>
        private void MigrateNamespaces<T>(T activityBuilder)
        {
            try
            {
                MigrateNamespaces(() => TextExpression.GetNamespacesForImplementation(activityBuilder),
                    (references) => TextExpression.SetNamespacesForImplementation(activityBuilder, references),
                    _namespacesToRemove, _importReferenceToAdd.Select(ir => ir.Namespace).Where(n => n != null).Distinct().ToList());
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        /// <summary>
        /// Edits the list returned by GetNamespaces in place, then writes it back only when
        /// something changed. Both the removal and the presence check ignore case. For example,
        /// existing {"System", "Old.Ns"}, remove {"old.ns"} and add {"New.Ns", "system"} give:
        /// "Old.Ns" removed, "New.Ns" added, and "system" skipped because "System" is present.
        /// </summary>
        private void MigrateNamespaces(Func<IList<String>> GetNamespaces, Action<IList<String>> SetNamespaces, IEnumerable<string> namespacesToRemove, IEnumerable<string> namespacesToAdd)
        {
            var namespaces = GetNamespaces();
            if (namespaces == null)
            {
                return;
            }

            // The matches are copied with ToArray before removing, because removing from the list
            // while it is being enumerated would break the enumeration.
            var removedNamespaces = namespaces.Where(n => namespacesToRemove.Contains(n, StringComparer.InvariantCultureIgnoreCase)).ToArray();
            foreach (var nsp in removedNamespaces)
            {
                namespaces.Remove(nsp);
                Trace.TraceWarning($"XamlMigration: removed namespace {nsp}");
            }

            // This check runs after the removals, so a namespace on both lists is removed and then
            // added again.
            var addedReferences = namespacesToAdd.Where(n => !namespaces.Contains(n, StringComparer.InvariantCultureIgnoreCase)).ToArray();
            foreach (var nsp in addedReferences)
            {
                namespaces.Add(nsp);
                Trace.TraceWarning($"XamlMigration: added namespace {nsp}");
            }

            if (addedReferences.Any() || removedNamespaces.Any())
            {
                SetNamespaces(namespaces);
            }
        }

        private void MigrateAssemblyReferences<T>(T root)
        {
            try
            {
                // The assemblies to add are the distinct assembly names of all import references.
                // Failures are traced under the MigrateAssemblies name and swallowed.
                MigrateAssemblies(() => TextExpression.GetReferencesForImplementation(root),
                    (references) => TextExpression.SetReferencesForImplementation(root, references),
                    _assemblyReferencesToRemove, _importReferenceToAdd.Select(ar => ar.Assembly).Distinct().ToList());
            }
            catch (Exception ex)
            {
                ex.Trace(nameof(MigrateAssemblies));
            }
        }

        private void MigrateAssemblies(Func<IList<AssemblyReference>> GetReferences, Action<IList<AssemblyReference>> SetReferences, IEnumerable<string> assembliesToRemove, IEnumerable<string> assembliesToAdd)
        {
            var references = GetReferences();
            if (references == null)
            {
                return;
            }

            // Removal matches the simple assembly name exactly and with case, unlike the namespace
            // handling. A reference without an AssemblyName yields a null name here.
            var removedReferences = references.Where(asm => assembliesToRemove.Contains(asm.AssemblyName?.Name)).ToList();
            foreach (var asm in removedReferences)
            {
                references.Remove(asm);
                Trace.TraceWarning($"XamlMigration: removed reference {asm.AssemblyName.Name}");
            }

            // An assembly is added only when no existing reference has the same simple name,
            // compared with case.
            var addedReferences = assembliesToAdd.Where(a => !references.Any(asm => asm.AssemblyName?.Name == a)).ToList();
            foreach (var asm in addedReferences)
            {
                try
                {
                    // The string is parsed as an assembly display name. A name that AssemblyName
                    // rejects is traced and skipped without stopping the other additions.
                    references.Add(new AssemblyReference { AssemblyName = new AssemblyName(asm) });
                    Trace.TraceWarning($"XamlMigration: added reference {asm}");
                }
                catch (Exception ex)
                {
                    ex.Trace();
                }
            }

            // addedReferences counts attempted names, so the list is written back even when every
            // addition failed.
            if (removedReferences.Any() || addedReferences.Any())
            {
                SetReferences(references);
            }
        }
    }
}
