/*
 * Exposes the UiPath_PDFs resource members under the name Resources by inheriting them.
 */
namespace UiPath.PDF.Properties
{
    internal class Resources : UiPath_PDFs
    {
        
    }
}
