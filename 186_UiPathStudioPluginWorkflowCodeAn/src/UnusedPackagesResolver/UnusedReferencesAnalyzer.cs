using System.Collections.Concurrent;
using System.Collections.Immutable;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Diagnostics;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver;

/// <summary>
/// Finds the compilation's references that the code uses no symbol of: every name, call, member and
/// expression type that binds counts for the assembly that holds it (and for the assemblies of its
/// type arguments and element types). A deep scan also counts the assemblies of the used types' base
/// types and interfaces, and of the used members' signatures. Each unused reference is reported as
/// UIP_UR with its display name in quotes, and kept in <see cref="UnusedCompilationReferences"/>.
/// </summary>
public sealed class UnusedReferencesAnalyzer : DiagnosticAnalyzer
{
    public const string DiagnosticId = "UIP_UR";

    private static readonly DiagnosticDescriptor UnusedReferenceRule = new(
        DiagnosticId,
        "Unused reference",
        "The reference '{0}' is not used",
        "References",
        DiagnosticSeverity.Info,
        isEnabledByDefault: true,
        customTags: WellKnownDiagnosticTags.CompilationEnd);

    private readonly bool _deepScan;

    public UnusedReferencesAnalyzer(bool deepScan)
    {
        _deepScan = deepScan;
    }

    /// <summary>
    /// The identities of the unused references, set when the compilation's analysis ends.
    /// </summary>
    public IReadOnlyCollection<AssemblyIdentity> UnusedCompilationReferences { get; private set; } = [];

    public override ImmutableArray<DiagnosticDescriptor> SupportedDiagnostics => [UnusedReferenceRule];

    public override void Initialize(AnalysisContext context)
    {
        context.ConfigureGeneratedCodeAnalysis(GeneratedCodeAnalysisFlags.Analyze | GeneratedCodeAnalysisFlags.ReportDiagnostics);
        context.EnableConcurrentExecution();
        context.RegisterCompilationStartAction(start =>
        {
            var usedAssemblies = new ConcurrentDictionary<IAssemblySymbol, bool>(SymbolEqualityComparer.Default);
            var seenSymbols = new ConcurrentDictionary<ISymbol, bool>(SymbolEqualityComparer.Default);

            start.RegisterSemanticModelAction(modelContext =>
            {
                var model = modelContext.SemanticModel;
                foreach (var node in model.SyntaxTree.GetRoot(modelContext.CancellationToken).DescendantNodes())
                {
                    var symbolInfo = model.GetSymbolInfo(node, modelContext.CancellationToken);
                    AddSymbol(symbolInfo.Symbol);
                    foreach (var candidate in symbolInfo.CandidateSymbols)
                    {
                        AddSymbol(candidate);
                    }

                    var typeInfo = model.GetTypeInfo(node, modelContext.CancellationToken);
                    AddSymbol(typeInfo.Type);
                    AddSymbol(typeInfo.ConvertedType);
                }
            });

            start.RegisterCompilationEndAction(endContext =>
            {
                var compilation = endContext.Compilation;
                var unused = compilation.References
                                        .Select(compilation.GetAssemblyOrModuleSymbol)
                                        .OfType<IAssemblySymbol>()
                                        .Where(assembly => !usedAssemblies.ContainsKey(assembly))
                                        .Select(assembly => assembly.Identity)
                                        .Distinct()
                                        .ToList();
                foreach (var identity in unused)
                {
                    endContext.ReportDiagnostic(Diagnostic.Create(UnusedReferenceRule, Location.None, identity.GetDisplayName()));
                }

                UnusedCompilationReferences = unused;
            });

            void AddSymbol(ISymbol symbol)
            {
                if (symbol == null || !seenSymbols.TryAdd(symbol, true))
                {
                    return;
                }

                if (symbol.ContainingAssembly != null)
                {
                    usedAssemblies.TryAdd(symbol.ContainingAssembly, true);
                }

                switch (symbol)
                {
                    case IArrayTypeSymbol array:
                        AddSymbol(array.ElementType);
                        break;
                    case IPointerTypeSymbol pointer:
                        AddSymbol(pointer.PointedAtType);
                        break;
                    case INamedTypeSymbol type:
                        foreach (var argument in type.TypeArguments)
                        {
                            AddSymbol(argument);
                        }

                        if (_deepScan)
                        {
                            AddSymbol(type.BaseType);
                            foreach (var implemented in type.AllInterfaces)
                            {
                                AddSymbol(implemented);
                            }
                        }

                        break;
                    case IMethodSymbol method:
                        AddSymbol(method.ReducedFrom);
                        foreach (var argument in method.TypeArguments)
                        {
                            AddSymbol(argument);
                        }

                        if (_deepScan)
                        {
                            AddSymbol(method.ReturnType);
                            foreach (var parameter in method.Parameters)
                            {
                                AddSymbol(parameter.Type);
                            }
                        }

                        break;
                    case IPropertySymbol property when _deepScan:
                        AddSymbol(property.Type);
                        break;
                    case IFieldSymbol field when _deepScan:
                        AddSymbol(field.Type);
                        break;
                }
            }
        });
    }
}
