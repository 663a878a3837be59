/*
 * Computes a rectangle one tenth of the slide's width and height, centered on the slide. For a 960
 * by 540 slide, the width is 96 and the height 54. Left is (960 - 96) / 2 = 432 and top is (540 -
 * 54) / 2 = 243.
 */
using Microsoft.Office.Interop.PowerPoint;

namespace UiPath.Presentations;

internal class ShapeCoordinate
{
    public float Height { get; set; }
    public float Width { get; set; }
    public float Left { get; set; }
    public float Top { get; set; }

    public static ShapeCoordinate GetSlideCenteredShapeCoordinate(Presentation presentation)
    {
        // The PageSetup COM object is released once its sizes have been read.
        using (presentation.PageSetup.DisposeWithReleaseComObject(out var lPageSetup))
        {
            var height = lPageSetup.SlideHeight / 10f;
            var width = lPageSetup.SlideWidth / 10f;
            var top = (lPageSetup.SlideHeight - height) / 2;
            var left = (lPageSetup.SlideWidth - width) / 2;
            return new ShapeCoordinate
            {
                Height = height,
                Width = width,
                Left = left,
                Top = top
            };
        }
    }
}
