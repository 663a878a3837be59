/*
 * Debug-only helpers that draw detection results over a copy of the page bitmap. DrawBlobs
 * overlays every candidate blob with its shape diagnostics, and DrawCheckboxes overlays the final
 * checkboxes colored by checked state. Both entry points are marked Conditional("DEBUG"), so their
 * call sites are removed from builds without that symbol. Both also return early unless
 * s_debugFolder holds a non-blank value. Each builds a path from that folder and an id, then hands
 * it to a private routine that clones the bitmap before drawing. The blob view reuses
 * ImageCheckboxDetector's size, aspect-ratio and confidence logic, so the labels match what the
 * detector evaluates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.RawData;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

using Point = System.Drawing.Point;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Checkboxes;

internal class CheckboxDebugHelper
{
    /// <summary>
    /// Gates all drawing: while this is null or blank, both entry points return before any cloning
    /// or drawing.
    /// </summary>
    const string s_debugFolder = null;

    [Conditional("DEBUG")]
    internal static void DrawBlobs(Bitmap image, IEnumerable<ExtendedBlob> blobs,
                                   int minCheckboxSize, int maxCheckboxSize, string id)
    {
        if (string.IsNullOrWhiteSpace(s_debugFolder))
            return;
        // Example: id "p3" gives "p3.blobs.png" inside the debug folder; unlike DrawCheckboxes, a
        // null id is not replaced here.
        var path = Path.Combine(s_debugFolder, id + ".blobs.png");

        DrawBlobsInternal(image, blobs, minCheckboxSize, maxCheckboxSize, path);
    }

    [Conditional("DEBUG")]
    public static void DrawCheckboxes(Bitmap image, IEnumerable<RawCheckbox> checkboxes, string id)
    {
        if (string.IsNullOrWhiteSpace(s_debugFolder))
            return;
        // A null id would give every page the same name ".checkboxes.final.png", so a fresh GUID
        // keeps names distinct.
        if (id == null)
            id = Guid.NewGuid().ToString();

        var path = Path.Combine(s_debugFolder, id + ".checkboxes.final.png");
        DrawCheckboxesInternal(image, checkboxes, path);
    }

    [Conditional("DEBUG")]
    static void DrawCheckboxesInternal(Bitmap image, IEnumerable<RawCheckbox> checkboxes, string path)
    {
        // Drawing happens on a clone in the source pixel format, so the caller's bitmap is left
        // untouched.
        using (var img = image.Clone(image.PixelFormat))
        using (var g = Graphics.FromImage(img))
        {
            foreach (var c in checkboxes)
            {
                // Checked boxes are outlined in blue and unchecked ones in red; the thick line is
                // the axis-aligned box and the thin line is the polygon.
                var color = c.IsChecked ? Color.Blue : Color.Red;
                g.DrawRectangle(new Pen(color, 3), c.Box.ToRectangle());
                g.DrawPolygon(new Pen(color, 1), c.Polygon.Points);
            }
        }

    }
    [Conditional("DEBUG")]
    static void DrawBlobsInternal(Bitmap image, IEnumerable<ExtendedBlob> blobs,
                                   int minCheckboxSize, int maxCheckboxSize, string path)
    {
        // Red outlines blobs outside the size range, green outlines those inside it, and blue
        // draws every bounding rectangle and all labels.
        using (var image2 = image.Clone(image.PixelFormat))
        using (var g = Graphics.FromImage(image2))
        using (var pen = new Pen(Color.Red))
        using (var pen2 = new Pen(Color.Green))
        using (var penBB = new Pen(Color.Blue))
        using (var brush = new SolidBrush(Color.Blue))
        using (var font = new Font("Arial", 10))
        {
            foreach (var blob in blobs)
            {
                // Corners are converted to PointF for GDI+; a blob with no corner points is
                // skipped entirely, including its bounding rectangle.
                var p = blob.CornerPoints.Select(p => new PointF(p.X, p.Y)).ToArray();
                if (p.Any())
                {
                    // Only blobs strictly inside the (min, max) size range get labels, which is
                    // the same test the detector applies.
                    if (ImageCheckboxDetector.IsDecentSize(blob, minCheckboxSize, maxCheckboxSize))
                    {
                        g.DrawPolygon(pen2, p);
                        var lastPoints = p.Last();
                        // Five labels are stacked downward from the last corner, one font size
                        // apart: polygon type, shape type, quadrilateral flag, width/height ratio
                        // to three decimals, and confidence to two decimals (−1 for types without
                        // a penalty entry).
                        g.DrawString(blob.PolygonType.ToString(), font, brush, lastPoints);
                        g.DrawString(blob.ShapeType.ToString(), font, brush, new PointF(lastPoints.X, lastPoints.Y + font.Size));
                        g.DrawString(blob.IsQuadrilateral.ToString(), font, brush, new PointF(lastPoints.X, lastPoints.Y + (font.Size * 2)));
                        g.DrawString(ImageCheckboxDetector.GetAspectRatio(blob).ToString("0.000"), font, brush, new PointF(lastPoints.X, lastPoints.Y + (font.Size * 3)));
                        g.DrawString(ImageCheckboxDetector.ComputeCheckboxConfidence(blob).ToString("0.00"), font, brush, new PointF(lastPoints.X, lastPoints.Y + (font.Size * 4)));
                    }
                    else
                    {
                        g.DrawPolygon(pen, p);
                    }
                    g.DrawRectangle(penBB, blob.Rectangle);
                }
            }
        }
    }
}
