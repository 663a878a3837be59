/*
 * Describes one area to crop: its box, its shred tag and its template page.
 */
using UiPath.DocumentProcessing.Contracts;

namespace UiPath.TorvaVio.PositionBasedExtraction.Extraction
{
    internal class ImageRegion
    {
        public Box Box { get; set; }

        public string Tag { get; set; }

        public int TemplatePageIndex { get; set; }
    }
}
