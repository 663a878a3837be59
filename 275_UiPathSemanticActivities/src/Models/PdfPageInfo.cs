/*
 * One PDF page: its image as Base64, size, index and its raw PDF elements.
 */
using System.Drawing;

namespace UiPath.Semantic.Activities.Models;

internal class PdfPageInfo
{
    public string ImageBase64 { get; set; }
    public Size Size { get; set; }
    public int PageIdx { get; set; }
    public RawPdfElement[] RawElements { get; set; }
}
