/*
 * Finds the packages a project does not use by compiling its workflow expressions and its coded C#
 * source files with Roslyn and running UnusedReferencesAnalyzer over each compilation. The
 * assembly names that analyzer flags as unused are subtracted from the compilation's referenced
 * assembly names. The workflow path gathers root scopes, imported namespaces and the assemblies
 * behind every activity type in each tree, while the coded path parses the sources and compiles
 * them directly. Used names from both paths are merged and matched against each package's name and
 * assembly names, and packages with no match are returned. The single-workflow entry point also
 * runs a deep scan that reports namespaces the compilation could not resolve.
 */
using System.Collections.Immutable;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Diagnostics;
using Microsoft.CodeAnalysis.Text;
using UiPath.Project;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CSharp.Utilities;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedItemsResolver.Services;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver.Models;
using UiPath.Studio.Shared.Utilities;
using UiPath.Studio.Plugin.Workflow.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver;

public sealed class UnusedPackagesResolver : IUnusedPackagesResolver, IWorkflowReferencesAnalyzer
{
    /// <summary>
    /// Namespace names removed from the unavailable-namespaces result, so diagnostics pointing at
    /// them are never reported.
    /// </summary>
    private static readonly HashSet<string> _whiteListedNamespaces =
    [
        "GlobalVariablesNamespace",
        "GlobalConstantsNamespace"
    ];

    public UnusedPackagesResolver()
    {
    }

    public async Task<List<PackageWithDependencies>> GetUnusedPackages(
        IReadOnlyCollection<IWorkflowModel> workflows,
        IReadOnlyCollection<ICodeSourceFileModel> codeSourceFiles,
        IReadOnlyCollection<PackageWithDependencies> packages,
        CancellationToken cancellationToken)
    {
        // Maps each package to the simple names of its assemblies; a null Assemblies list gives an
        // empty set, and names AssemblyUtils cannot resolve are dropped. ToDictionary throws on
        // duplicate keys, so packages must be distinct under their equality.
        var assemblyDictionary = packages.ToDictionary<PackageWithDependencies, PackageWithDependencies, HashSet<string>>(t => t, t => t.Assemblies?
            .Select(a => AssemblyUtils.GetAssemblyName(a)?.Name)
            .Where(n => n != null)
            .ToHashSet() ?? []);

        // Null assemblies makes the analysis reference every non-dynamic assembly loaded in the
        // current AppDomain, and deepScan false skips namespace collection.
        var workflowResult = await AnalyzeReferencedAssemblies(workflows, null, false, cancellationToken);
        var codedWorkflowsResult = await AnalyzeReferencedAssemblies(codeSourceFiles, null, cancellationToken);

        // Each analysis returns null when cancelled; if only one is null, its contribution is
        // treated as empty below.
        if ((workflowResult == null && codedWorkflowsResult == null) || cancellationToken.IsCancellationRequested)
            return null;

        var allUsedReferences = (workflowResult?.UsedAssembliesReferences ?? [])
            .Concat(codedWorkflowsResult?.UsedAssembliesReferences ?? []);

        // For example, package "A" with assemblies {"A.Core"} counts as used when "A.Core" appears
        // among the merged used references.
        return GetUnusedPackages(assemblyDictionary, allUsedReferences);
    }

    public Task<ReferencesAnalyzeResult> AnalyzeReferencedAssemblies(
        IWorkflowModel workflow,
        IEnumerable<System.Reflection.Assembly> allReferencedAssemblies,
        CancellationToken cancellationToken)
    {
        // Uses deepScan true, so the result also carries unresolved namespaces; the caller's
        // assemblies replace the AppDomain default.
        return AnalyzeReferencedAssemblies(
            new[] { workflow },
            allReferencedAssemblies,
            deepScan: true,
            cancellationToken);
    }

    private async Task<ReferencesAnalyzeResult> AnalyzeReferencedAssemblies(
        IReadOnlyCollection<IWorkflowModel> workflows,
        IEnumerable<System.Reflection.Assembly> assemblies,
        bool deepScan,
        CancellationToken cancellationToken)
    {
        var importedNamespaces = new HashSet<string>();
        List<ExpressionsInScope> expressions = [];
        var activityTypesAssemblies = new HashSet<string>();

        // Either the caller's assemblies or, when null, all non-dynamic assemblies loaded in the
        // AppDomain become compilation references.
        var assembliesNames = assemblies?.Select(a => a.FullName)
            ?? AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).Select(a => a.FullName);

        foreach (var workflow in workflows)
        {
            if (cancellationToken.IsCancellationRequested)
                return null;

            // A workflow with no buildable scope adds no expressions but still contributes its
            // imports and activity assemblies.
            var scope = WorkflowTreeBuilder.GetRootScope(workflow.Root, null, workflow.Arguments);

            if (scope != null)
                expressions.Add(scope);

            AddRange(importedNamespaces, workflow.ImportedNamespaces);

            // Walks every activity in the tree so that the assemblies of activity types count as
            // used even when no expression references them.
            GetActivitiesRecursively(workflow.Root).ForEach(a =>
            {
                AddRange(activityTypesAssemblies, GetAssembliesFromActivityType(a));
            });
        }

        if (cancellationToken.IsCancellationRequested)
            return null;

        // The language comes from the first workflow's project only; an empty list gives a null
        // project and therefore VisualBasic.
        var project = workflows.FirstOrDefault()?.Project;
        var language = GetProjectLanguage(project);
        var analyzer = new UnusedReferencesAnalyzer(deepScan);

        var compilation = ExpressionCompilerFactory.GetIExpressionCompiler(language)
            .Compile(expressions, importedNamespaces, assembliesNames)
            .WithAnalyzers(new List<DiagnosticAnalyzer> { analyzer }
                .ToImmutableArray(), null, cancellationToken);

        if (cancellationToken.IsCancellationRequested)
            return null;

        // The analyzer's findings are read only after GetAnalyzerDiagnosticsAsync has run it over
        // the compilation, so this await must come before the read below.
        var compilationAssemblies = compilation.Compilation.ReferencedAssemblyNames.Select(a => a.Name);
        await compilation.GetAnalyzerDiagnosticsAsync(cancellationToken);

        if (cancellationToken.IsCancellationRequested)
            return null;

        // Removing the activity-type assemblies from the unused set makes them count as used in
        // GetUsedReferences.
        var unusedReferencedAssemblies = analyzer.UnusedCompilationReferences
            .Select(r => r.Name)
            .Except(activityTypesAssemblies);

        // Unresolved namespaces are computed only in a deep scan; otherwise the property stays
        // null.
        return new ReferencesAnalyzeResult
        {
            UsedAssembliesReferences = GetUsedReferences(compilationAssemblies, unusedReferencedAssemblies, language),
            UnavailableNamespaces = deepScan
                ? GetUnavailableNamespaces(compilation.Compilation, language)
                : null
        };
    }

    private async Task<ReferencesAnalyzeResult> AnalyzeReferencedAssemblies(
        IReadOnlyCollection<ICodeSourceFileModel> codeSourceFiles,
        IEnumerable<System.Reflection.Assembly> assemblies,
        CancellationToken cancellationToken)
    {
        var assembliesNames = assemblies?.Select(a => a.FullName)
            ?? AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).Select(a => a.FullName);

        if (cancellationToken.IsCancellationRequested)
            return null;

        var analyzer = new UnusedReferencesAnalyzer(deepScan: false);
        // All coded files go into one C# library compilation, and only the analyzer decides what
        // is unused because no activity assemblies are involved.
        var compilation = Compile(GetSyntaxTrees(codeSourceFiles), assembliesNames)
            .WithAnalyzers(new List<DiagnosticAnalyzer> { analyzer }
                .ToImmutableArray(), null, cancellationToken);

        if (cancellationToken.IsCancellationRequested)
            return null;

        var compilationAssemblies = compilation.Compilation.ReferencedAssemblyNames.Select(a => a.Name);
        await compilation.GetAnalyzerDiagnosticsAsync(cancellationToken);

        if (cancellationToken.IsCancellationRequested)
            return null;

        var unusedReferencedAssemblies = analyzer.UnusedCompilationReferences
            .Select(r => r.Name);

        return new ReferencesAnalyzeResult
        {
            UsedAssembliesReferences = GetUsedReferences(compilationAssemblies, unusedReferencedAssemblies, ExpressionLanguage.CSharp),
            UnavailableNamespaces = null
        };
    }

    /// <summary>
    /// Anything other than the exact string "CSharp", including a null project, falls back to
    /// VisualBasic.
    /// </summary>
    private static ExpressionLanguage GetProjectLanguage(IProjectSummary project) =>
        project?.ExpressionLanguage == ExpressionLanguage.CSharp.ToString()
            ? ExpressionLanguage.CSharp
            : ExpressionLanguage.VisualBasic;

    private IReadOnlyCollection<string> GetUnavailableNamespaces(Compilation compilation, ExpressionLanguage language)
    {
        var diagnostics = compilation.GetDiagnostics();
        // Every diagnostic location is resolved against the text of the first syntax tree only.
        var code = compilation.SyntaxTrees.First().GetText().ToString();

        // Keeps diagnostics whose ids are in NamespaceErrorIds, extracts the namespace text at
        // each location and drops whitelisted names; Except also removes duplicates.
        return diagnostics
            .Where(d => AnalyzerIds.NamespaceErrorIds.Contains(d.Id))
            .Select(d => GetTextByLocation(code, d.Location))
            .Except(_whiteListedNamespaces)
            .ToList();

        string GetTextByLocation(string text, Location location)
        {
            // For VisualBasic, the diagnostic span itself is taken as the namespace text.
            if (language == ExpressionLanguage.VisualBasic)
                return text[location.SourceSpan.Start..location.SourceSpan.End];

            // For C#, the text runs from the character after the last space at or before the span
            // start up to the next semicolon. In "using Foo.Bar;" with the span at index 6, the
            // space at 5 gives start 6 and the semicolon at 13 gives "Foo.Bar".
            var startIndex = text.LastIndexOf(" ", location.SourceSpan.Start) + 1;
            var endIndex = text.IndexOf(";", location.SourceSpan.Start);

            return text[startIndex..endIndex];
        }
    }

    /// <summary>
    /// A package is returned when neither its name nor any of its assembly names appears among the
    /// used names.
    /// </summary>
    public static List<PackageWithDependencies> GetUnusedPackages(
        Dictionary<PackageWithDependencies, HashSet<string>> assemblyDictionary,
        IEnumerable<string> assembliesUsedByActivities)
    {
        return assemblyDictionary
            .Where(package => !PackageWithDependenciesIsUsed(package.Key, package.Value, assembliesUsedByActivities))
            .Select(package => package.Key)
            .ToList();
    }

    internal static bool PackageWithDependenciesIsUsed(
        PackageWithDependencies topLevelDependency,
        HashSet<string> dependencies,
        IEnumerable<string> assembliesUsedByActivities)
    {
        // The package name is compared directly with the assembly names, which covers packages
        // whose main assembly shares their name.
        if (assembliesUsedByActivities.Contains(topLevelDependency.Name))
            return true;

        // Checks each used name against the package's assembly set.
        return assembliesUsedByActivities.Any(dependencies.Contains);
    }

    private static IReadOnlyCollection<string> GetUsedReferences(
        IEnumerable<string> assemblies,
        IEnumerable<string> unusedReferences,
        ExpressionLanguage expressionLanguage)
    {
        // for some reason, "System" reference is always flagged as unused by the compiler
        if (expressionLanguage == ExpressionLanguage.VisualBasic)
            assemblies = assemblies.Except(["System"]);

        // Keeps the referenced names not flagged unused; Except also removes duplicates.
        return assemblies.Except(unusedReferences).ToList();
    }

    private static IEnumerable<string> GetAssembliesFromActivityType(IActivityModel a)
    {
        try
        {
            // Resolves the activity's type by name and takes the assembly of each type it uses.
            // Any exception from resolving or walking the type is traced and yields no assemblies,
            // so one bad activity does not stop the analysis.
            return TypeUtils.GetUsedTypes(Type.GetType(a.Type)).Select(t => t.Assembly.GetName().Name);
        }
        catch (Exception e)
        {
            e.Trace();
            return [];
        }
    }

    /// <summary>
    /// Lazy depth-first pre-order walk; a null root or a null Children list ends that branch.
    /// </summary>
    private IEnumerable<IActivityModel> GetActivitiesRecursively(IActivityModel root)
    {
        if (root is null)
            yield break;

        yield return root;

        if (root.Children is null)
            yield break;

        foreach (var child in root.Children)
        foreach (var activity in GetActivitiesRecursively(child))
            yield return activity;
    }

    /// <summary>
    /// A null source is ignored instead of throwing.
    /// </summary>
    private static void AddRange<T>(HashSet<T> hashSet, IEnumerable<T> value)
    {
        if (value != null)
            hashSet.AddRange(value);
    }

    private static IEnumerable<SyntaxTree> GetSyntaxTrees(IEnumerable<ICodeSourceFileModel> codeSourceFiles)
    {
        var syntaxTrees = new List<SyntaxTree>();

        // A null collection is treated as empty, and each file is parsed into its own tree with
        // default parse options.
        foreach (var codeSourceFile in codeSourceFiles ?? Array.Empty<ICodeSourceFileModel>())
        {
            var syntaxTree = CSharpSyntaxTree.ParseText(codeSourceFile.SourceCode);
            syntaxTrees.Add(syntaxTree);
        }

        return syntaxTrees;
    }

    /// <summary>
    /// Compile a <see cref="CSharpCompilation"/> for a set of syntax trees corresponding to a C# project.
    /// </summary>
    /// <param name="syntaxTrees">The syntax trees to include in the compilation.</param>
    /// <param name="assemblyNames">A list of assemblies represented by names to be used for compilation.</param>
    private static Compilation Compile(
        IEnumerable<SyntaxTree> syntaxTrees,
        IEnumerable<string> assemblyNames)
    {
        var options = new CSharpCompilationOptions(
            outputKind: OutputKind.DynamicallyLinkedLibrary,
            optimizationLevel: OptimizationLevel.Release,
            assemblyIdentityComparer: DesktopAssemblyIdentityComparer.Default);

        // The core library's assembly name is always appended, so the compilation references it
        // even when the supplied names lack it.
        return CSharpCompilation.Create("CodedWorkflowsValidation")
            .WithOptions(options)
            .AddReferences(MetadataHelper.GetMetadataReferences(assemblyNames.Append(typeof(object).Assembly.GetName().Name)))
            .AddSyntaxTrees(syntaxTrees);
    }
}
