/*
 * Contract for locating table rectangles in an OCR image view.
 */
using System.Collections.Immutable;
using System.Drawing;

namespace UiPath.TorvaVio.OCR.TableDetection
{
    internal interface ITableFinder
    {
        ImmutableArray<Rectangle> FindTables(OcrImageView image);
    }
}
