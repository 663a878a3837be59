/*
 * Removes from a workflow the assembly references and namespace imports that the supplied
 * activities assemblies cannot satisfy. CleanupFile runs a fixed order: Init takes the activity
 * builder from the subclass and snapshots its deduplicated references and imports. References are
 * then matched by simple name against the assemblies, and imports are checked by compiling a stub
 * C# file of using directives against the matched ones. Compiler errors on imports are mapped back
 * to namespace text, the pruned lists are written to the builder, and the subclass's Save runs
 * only if something was removed.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Reflection;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

using UiPath.Shared;
using UiPath.Studio.Contracts.Desktop;
using Location = Microsoft.CodeAnalysis.Location;

namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup;

public abstract class FileCleaner: IFileCleaner
{
    /// <summary>
    /// Compiler diagnostic ids for a name missing from a namespace and for an unresolved type or
    /// namespace; only these mark an import as unavailable.
    /// </summary>
    private static readonly string NameNotFoundInNamespaceErrorId = "CS0234";
    private static readonly string TypeOrNamespaceNameNotFoundErrorId = "CS0246";
    private static readonly string[] NamespaceErrorIds =
        {
            NameNotFoundInNamespaceErrorId,
            TypeOrNamespaceNameNotFoundErrorId
        };

    protected readonly string _relativeFilePath;
    protected ActivityBuilder _activityBuilder;

    protected List<AssemblyReference> _assemblyReferences = new();
    protected List<string> _namespaces = new();

    private readonly IReadOnlyCollection<Assembly> _activitiesAssemblies;
    private readonly IPerformanceLog _performanceLog;

    /// <summary>
    /// Renders each import as "using X;" between spaces ahead of an empty class, so a diagnostic on
    /// an import always sits between a space and a semicolon.
    /// </summary>
    private static string _template =>
        @"<namespaces: { namespace | using <namespace>; }>
              namespace ValidationNamespace
              {
                public sealed class ValidationClass
                {
                }
              }";

    protected FileCleaner(
        string relativeFilePath,
        IReadOnlyCollection<Assembly> activitiesAssemblies,
        IPerformanceLog performanceLog)
    {
        _relativeFilePath = relativeFilePath;
        _activitiesAssemblies = activitiesAssemblies;
        _performanceLog = performanceLog;
    }

    public void CleanupFile()
    {
        using var log = _performanceLog
                       .GetLog(ProjectCleanupConstants.ProjectCleanupPerformanceLog)
                       .TrackInterval($"Workflow: {_relativeFilePath}", nameof(CleanupFile));

        // Init must run first: it sets _activityBuilder and the two lists that the checks and the
        // update below read.
        Init();
        var (assemblyReferencesToRemove, namespacesToRemove) = GetNotAvailableAssembliesAndNamespaces();
        // When nothing is removed nothing is saved, so an untouched workflow is not rewritten.
        if (!UpdateAssembliesAndNamespaces(assemblyReferencesToRemove, namespacesToRemove))
            return;

        Save();
    }

    protected abstract ActivityBuilder InitActivityBuilder();

    private bool UpdateAssembliesAndNamespaces(IEnumerable<AssemblyReference> notAvailableAssemblyReferences, IEnumerable<string> notAvailableNamespaces)
    {
        // Each list is written back only when it lost an entry; the kept entries are the snapshot
        // minus the removed ones, so duplicates dropped in Init leave the builder too.
        if (notAvailableAssemblyReferences.Any())
        {
            TextExpression.SetReferencesForImplementation(_activityBuilder, _assemblyReferences.Except(notAvailableAssemblyReferences).ToList());
        }
        if (notAvailableNamespaces.Any())
        {
            TextExpression.SetNamespacesForImplementation(_activityBuilder, _namespaces.Except(notAvailableNamespaces).ToList());
        }
        return notAvailableAssemblyReferences.Any() || notAvailableNamespaces.Any();
    }

    protected abstract void Save();

    private void Init()
    {
        _activityBuilder = InitActivityBuilder();

        //GroupBy replaces Distinct() that uses default equality comparer.
        var assemblyReferences =
            TextExpression.GetReferencesForImplementation(_activityBuilder)
                          .GroupBy(asmRef => asmRef.AssemblyName?.Name)
                          .Select(grup => grup.FirstOrDefault())
                          .AsEnumerable();

        // References are keyed by simple assembly name, keeping the first of each name; all
        // references without an AssemblyName share the null key, so only one of them survives.
        _assemblyReferences = new List<AssemblyReference>(assemblyReferences);
        _namespaces = new List<string>(TextExpression.GetNamespacesForImplementation(_activityBuilder).Distinct());
    }

    private (IEnumerable<AssemblyReference> assemblyReferencesToRemove, IEnumerable<string> namespaces) GetNotAvailableAssembliesAndNamespaces()
    {
        var assemblyReferencesToRemove = new List<AssemblyReference>();
        var localAssemblies = new List<Assembly>();
        foreach (var assemblyReference in _assemblyReferences)
        {
            // Matching is by simple name only, so any version of the named assembly in the
            // supplied set counts as available.
            var projectAssembly = _activitiesAssemblies.FirstOrDefault(asm => asm.GetName().Name == assemblyReference.AssemblyName?.Name);
            if (projectAssembly == null)
            {
                assemblyReferencesToRemove.Add(assemblyReference);
            }
            else
            {
                localAssemblies.Add(projectAssembly);
            }
        }
        // Only the matched assemblies become metadata references, so an import is judged against
        // what those assemblies provide.
        var namespacesToRemove = GetNotAvailableNamespaces(CreateCompilation(GetMetadataReferences(localAssemblies), _namespaces));

        return (assemblyReferencesToRemove, namespacesToRemove);
    }

    public static IEnumerable<string> GetNotAvailableNamespaces(Compilation compilation)
    {
        var diagnostics = compilation.GetDiagnostics();

        // Any other error means the stub failed for an unrelated reason, and the method then
        // returns no namespaces at all.
        if (diagnostics.Any(dg => dg.Severity == DiagnosticSeverity.Error && !NamespaceErrorIds.Contains(dg.Id)))
        {
            return Enumerable.Empty<string>();
        }
        var namespacesToRemove = new List<string>();
        // Diagnostics without a source location cannot be mapped to stub text and are skipped.
        foreach (var diag in diagnostics.Where(d => NamespaceErrorIds.Contains(d.Id)).Where(diag => diag.Location != Location.None))
        {
            var location = diag.Location;
            var text = compilation.SyntaxTrees.First().GetText().ToString();
            var namespaceToRemove = ExtractNamespaceFromDiagnostic(text, location);
            namespacesToRemove.Add(namespaceToRemove);
        }
        return namespacesToRemove;
    }

    private static string ExtractNamespaceFromDiagnostic(string text, Location location)
    {
        // Walks back from the error start to the space after "using" and forward to the semicolon;
        // for "using Foo.Bar;" with the error on Foo or on Bar, the text between is "Foo.Bar".
        var start = text.LastIndexOf(" ", location.SourceSpan.Start);
        var end = text.IndexOf(";", location.SourceSpan.Start);
        return text.Substring(start + 1, end - (start + 1));
    }

    private static IEnumerable<MetadataReference> GetMetadataReferences(IEnumerable<Assembly> assemblies)
    {
        // Assemblies loaded from the same file collapse to one metadata reference through the set
        // of locations.
        var assemblyFiles = new HashSet<string>();
        foreach (var assembly in assemblies)
        {
            _= assemblyFiles.Add(assembly.Location);
        }

        return assemblyFiles.Select(assemblyFile => MetadataReference.CreateFromFile(assemblyFile)).ToList();
    }

    private static Compilation CreateCompilation(IEnumerable<MetadataReference> references, IEnumerable<string> namespaces)
    {
        var tree = CSharpSyntaxTree.ParseText(CreateProgram(namespaces));

        var options = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, usings: namespaces, optimizationLevel: OptimizationLevel.Release);

        return
            CSharpCompilation.Create(
                                assemblyName: "NamespacesValidation",
                                syntaxTrees: new[] { tree },
                                references: references)
                             .WithOptions(options);
    }

    private static string CreateProgram(IEnumerable<string> namespaces)
    {
        var template = new StringTemplate(_template);
        template.Add("namespaces", namespaces);
        return template.Render();
    }
}
