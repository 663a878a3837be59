using System.Collections.Generic;
using System.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using OmniSharp;
using OmniSharp.Mef;
using OmniSharp.Models.Metadata;
using OmniSharp.Models.V2;
using OmniSharp.Models.V2.GotoDefinition;
using OmniSharp.Roslyn;
using UiPath.Studio.CodedWorkflows.Analyzer.Requests;
using UiPath.Studio.CodedWorkflows.Analyzer.Responses;
using Location = OmniSharp.Models.V2.Location;

namespace UiPath.Studio.CodedWorkflows.Analyzer.RequestHandlers;

/// <summary>
/// Finds where the symbol at a zero-based line and column is declared: its source locations, or,
/// when WantMetadata is set, the place in the generated source of the metadata that holds it.
/// </summary>
[OmniSharpHandler("/goToDefinitionV2", "UiPath")]
[Shared]
public class GoToDefinitionV2RequestHandler : IRequestHandler<GoToDefinitionRequestV2, GoToDefinitionResponseV2>
{
    private readonly OmniSharpWorkspace _workspace;
    private readonly IExternalSourceService _externalSourceService;

    [ImportingConstructor]
    public GoToDefinitionV2RequestHandler(OmniSharpWorkspace workspace, IExternalSourceService externalSourceService)
    {
        _workspace = workspace;
        _externalSourceService = externalSourceService;
    }

    public async Task<GoToDefinitionResponseV2> Handle(GoToDefinitionRequestV2 request)
    {
        var definitions = new List<Definition>();
        var document = _workspace.GetDocument(request.FileName);
        if (document == null)
        {
            return new GoToDefinitionResponseV2 { Definitions = definitions };
        }

        using var timeout = request.Timeout > 0 ? new CancellationTokenSource(request.Timeout) : new CancellationTokenSource();
        var symbol = await GoToDefinitionHelpers.GetDefinitionSymbol(document, request.Line, request.Column, timeout.Token);

        if (symbol?.Locations.Any(l => l.IsInSource) == true)
        {
            definitions.AddRange(symbol.Locations.Where(l => l.IsInSource).Select(l => new Definition { Location = ToLocation(l.GetMappedLineSpan()) }));
        }
        else if (symbol != null && request.WantMetadata
                 && await GoToDefinitionHelpers.GetMetadataMappedSpan(document, symbol, _externalSourceService, timeout.Token) is { } span)
        {
            var type = symbol as INamedTypeSymbol ?? symbol.ContainingType;
            while (type?.ContainingType != null)
            {
                type = type.ContainingType;
            }

            definitions.Add(new Definition
            {
                Location = ToLocation(span),
                MetadataSource = new MetadataSource
                {
                    AssemblyName = symbol.ContainingAssembly.Name,
                    ProjectName = document.Project.Name,
                    TypeName = type?.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat.WithGlobalNamespaceStyle(SymbolDisplayGlobalNamespaceStyle.Omitted)),
                    VersionNumber = symbol.ContainingAssembly.Identity.Version.ToString(),
                    Language = document.Project.Language
                }
            });
        }

        return new GoToDefinitionResponseV2 { Definitions = definitions };
    }

    private static Location ToLocation(FileLinePositionSpan span) => new()
    {
        FileName = span.Path,
        Range = new Range
        {
            Start = new Point { Line = span.StartLinePosition.Line, Column = span.StartLinePosition.Character },
            End = new Point { Line = span.EndLinePosition.Line, Column = span.EndLinePosition.Character }
        }
    };
}
