/*
 * Three-way choice for OCR on a PDF: automatic, forced, or off.
 */
namespace UiPath.TorvaVio.Utils
{
    public enum ApplyOcrOnPdf
    {
        Auto = 0,
        Yes = 1,
        No = 2
    }
}
