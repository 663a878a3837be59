/*
 * Finds the symbol at a line and column in a document and maps symbols that live outside source
 * onto a location in a generated external document. GetDefinitionSymbol yields the kind of symbol
 * that GetMetadataMappedSpan takes.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.FindSymbols;
using OmniSharp.Extensions;
using OmniSharp.Roslyn;

namespace UiPath.Studio.CodedWorkflows.Analyzer.RequestHandlers;

internal static class GoToDefinitionHelpers
{

    // Mostly from SymbolFinderExtensions
    internal static async Task<ISymbol> GetDefinitionSymbol(Document document, int line, int column, CancellationToken cancellationToken)
    {
        // Converts line and column to an absolute character offset in the document text.
        var position = (await document.GetTextAsync(cancellationToken)).GetPositionFromLineAndOffset(line, column);
        var symbol = await SymbolFinder.FindSymbolAtPositionAsync(document, position, cancellationToken);

        // Null and namespace symbols give null, a partial method definition redirects to its
        // implementation part, and property accessors give null.
        return symbol switch
        {
            null => null,
            INamespaceSymbol => null,
            IMethodSymbol { IsPartialDefinition: true } methodSymbol => methodSymbol.PartialImplementationPart,
            // Hack to avoid having the model request code in code lens relevant errors.
            IMethodSymbol { AssociatedSymbol: IPropertySymbol } => null,
            _ => symbol
        };
    }

    /// <summary>
    /// Returns null when no external document can be produced for the symbol, otherwise the mapped
    /// line span of the symbol's location in that document.
    /// </summary>
    internal static async Task<FileLinePositionSpan?> GetMetadataMappedSpan(Document document, ISymbol symbol, IExternalSourceService externalSourceService, CancellationToken cancellationToken)
    {
        var (symbolDocument, _) = await externalSourceService.GetAndAddExternalSymbolDocument(document.Project, symbol, cancellationToken);

        if (symbolDocument != null)
        {
            var definitionDocLocation = await externalSourceService.GetExternalSymbolLocation(symbol, symbolDocument, cancellationToken);

            return definitionDocLocation.GetMappedLineSpan();
        }

        return null;
    }
}
