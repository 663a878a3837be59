/*
 * Works out which assemblies, metadata references and namespaces a compilation of workflow
 * expressions needs. Callers pass a name-keyed map of loaded assemblies to one of the
 * GetRequiredAssemblies overloads, which keep only the entries that the workflow or the given
 * types use and then append a fixed default set. GetRefs turns that result into Roslyn metadata
 * references through the supplied provider, and GetRequiredNamespaces trims a namespace list to
 * those the chosen assemblies define. Each step deduplicates by simple assembly name and keeps the
 * first entry seen.
 */
using System.CodeDom;
using System.Collections;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic.CompilerServices;
using System.Reflection;
using System.Activities;
using System.Activities.Expressions;
using Microsoft.CodeAnalysis;
using UiPath.LanguageModel.Workflow.Interfaces;

namespace UiPath.LanguageModel.Workflow.Utils;

internal static class CompileUtils
{
    /// <summary>
    /// Fixed assemblies that every compilation receives; an entry that appears twice here becomes
    /// one entry once keyed by name.
    /// </summary>
    private static readonly IEnumerable<Assembly> _defaultReferencedAssemblies = new[]
    {
        typeof(int).Assembly,
        typeof(CodeTypeDeclaration).Assembly,
        typeof(Expression).Assembly,
        typeof(Activity).Assembly,
        typeof(ICollection).Assembly,
        typeof(ICollection<>).Assembly,
        typeof(Enumerable).Assembly,
        typeof(Enum).Assembly,
        typeof(BrowsableAttribute).Assembly,
        typeof(BrowsableAttribute).Assembly,
        typeof(Regex).Assembly,
        typeof(Conversions).Assembly,
        Assembly.Load("netstandard"),
        Assembly.Load("System.Runtime")
    };

    public static Dictionary<string, Assembly> DefaultReferencedAssemblies
    {
        get
        {
            // A new dictionary is built on each read, so callers may change it freely, and TryAdd
            // keeps the first assembly for any repeated simple name.
            var defaultReferencedAssemblies = new Dictionary<string, Assembly>();
            foreach (var assembly in _defaultReferencedAssemblies)
            {
                defaultReferencedAssemblies.TryAdd(assembly.GetName().Name!, assembly);
            }

            return defaultReferencedAssemblies;
        }
    }

    public static IReadOnlyCollection<Assembly> GetRequiredAssemblies(this IDictionary<string, Assembly> currentAssemblies, ActivityBuilder activityBuilder)
    {
        var required = new Dictionary<string, Assembly>();

        var references = TextExpression.GetReferencesForImplementation(activityBuilder);

        // Entries that are null or report no name are dropped before keying, and ToDictionary
        // throws if two references report the same name.
        var enumeration = references
                          .Where(a => a?.GetName() != null)
                          .ToDictionary(a => a.GetName());

        foreach (var reference in enumeration)
        {
            // Only references the caller already holds are kept, and the caller's assembly object
            // is the one returned.
            if (reference.Value is not null && currentAssemblies.TryGetValue(reference.Key, out var currentAssembly))
            {
                required.TryAdd(reference.Key, currentAssembly);
            }
        }

        // Defaults go in last, so a caller entry with the same name wins over a default.
        foreach (var assembly in DefaultReferencedAssemblies)
        {
            required.TryAdd(assembly.Key, assembly.Value);
        }

        return required.Values;
    }

    public static ICollection<Assembly> GetRequiredAssemblies(this IDictionary<string, Assembly> currentAssemblies, IEnumerable<Type> usedTypes)
    {
        // Each distinct type seeds the walk, and generic arguments are still
        // visited, so List<Foo> brings in Foo's assembly as well.
        var assemblies = GetAllUsedAssemblies(usedTypes.GroupBy(t => t).Select(t => t.First()).ToList());

        // Matching is by simple name only: a used type's assembly is kept when currentAssemblies
        // has a key equal to its name, with no version comparison.
        var required = currentAssemblies
                       .Where(assemblyEntry => assemblies.Select(a => a.GetName().Name).Contains(assemblyEntry.Key))
                       .ToDictionary(a => a.Key, a => a.Value);

        foreach (var assembly in DefaultReferencedAssemblies)
        {
            required.TryAdd(assembly.Key, assembly.Value);
        }

        return required.Values;
    }

    /// <summary>
    /// Recurses into generic arguments before adding the type's own assembly; for example,
    /// Dictionary&lt;string, List&lt;Foo&gt;&gt; yields the assemblies of string, Foo, List and
    /// Dictionary in that order, and Distinct removes repeats.
    /// </summary>
    private static IEnumerable<Assembly> GetAllUsedAssemblies(IEnumerable<Type> types)
    {
        var usedAssemblies = new List<Assembly>();

        foreach (var type in types)
        {
            if (type.GetGenericArguments().Length > 0)
            {
                usedAssemblies.AddRange(GetAllUsedAssemblies(type.GetGenericArguments()));
            }

            usedAssemblies.Add(type.Assembly);
        }

        return usedAssemblies.Distinct();
    }

    public static IEnumerable<MetadataReference> GetRefs(this IEnumerable<Assembly> requiredAssemblies, IMetadataReferenceProvider metadataProvider)
    {
        var metadata = new Dictionary<string, MetadataReference>();
        foreach (var assembly in requiredAssemblies)
        {
            var name = assembly.GetName().Name!;
            // The first assembly with a given simple name decides its reference, and later ones
            // are skipped without asking the provider.
            if (metadata.ContainsKey(name))
            {
                continue;
            }

            var metadataReference = metadataProvider.GetMetadataReference(assembly);
            // A null result is left out, and because the name stays unrecorded, a later assembly
            // with the same name is still tried.
            if (metadataReference is not null)
            {
                metadata.TryAdd(name, metadataReference);
            }
        }

        return metadata.Values;
    }

    public static IEnumerable<string> GetRequiredNamespaces(ICollection<Assembly> requiredAssemblies, IEnumerable<string> namespaces)
    {
        // GetTypes loads every type of each assembly, and types with no namespace are ignored.
        var availableNamespaces = new HashSet<string>(requiredAssemblies.SelectMany(a => a.GetTypes()).Where(t => t.Namespace != null).Select(t => t.Namespace!));
        // This Contains is the LINQ overload that takes a comparer, so it does a linear
        // case-insensitive scan; the input order and any duplicate namespaces are kept.
        return namespaces.Where(n => availableNamespaces.Contains(n, StringComparer.OrdinalIgnoreCase));
    }
}
