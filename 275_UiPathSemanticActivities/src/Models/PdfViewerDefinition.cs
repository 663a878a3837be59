/*
 * Describes a PDF viewer by name and app, whether its file path should be inferred, and the
 * page-index selectors and attribute it uses.
 */
namespace UiPath.Semantic.Activities.Models;

internal class PdfViewerDefinition
{
    public string Name { get; init; }
    public string App { get; init; }
    public bool InferPdfFilePath { get; init; }
    public string[] PageIndexSelectors { get; init; }
    public PdfViewerPageIndexSelector[] PageIndexData { get; init; }
    public string PageIndexAttribute { get; init; }
}
