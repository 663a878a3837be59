/*
 * A container for a set of PDF viewer definitions, settable only at initialization.
 */
namespace UiPath.Semantic.Activities.Models;

internal class PdfViewerDefinitions
{
    public PdfViewerDefinition[] Definitions { get; init; }
}
