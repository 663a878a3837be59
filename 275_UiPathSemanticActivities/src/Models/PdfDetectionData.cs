/*
 * Detection input for a PDF: its file path plus the per-page data.
 */
namespace UiPath.Semantic.Activities.Models
{
    internal class PdfDetectionData : IFileBasedDetectionData
    {
        public string PdfFilePath { get; set; }

        public PdfPageInfo[] Pages { get; set; }
    }
}
