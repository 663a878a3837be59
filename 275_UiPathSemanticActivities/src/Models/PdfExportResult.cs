namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// A document exported to PDF: the file, its page count and the page that was shown.
/// </summary>
internal class PdfExportResult
{
    public string FilePath { get; set; }

    public int PageCount { get; set; }

    public int CurrentPage { get; set; }
}
