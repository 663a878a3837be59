/*
 * Converts an accepted blob into a RawCheckbox, passing both its axis-aligned box and its corner
 * polygon through Enlarge with the same 1.1 factor.
 */
using System;
using System.Linq;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.RawData;
using UiPath.DocumentUnderstanding.Digitizer.Preprocessing;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Checkboxes;

internal static class CheckboxUtils
{
    const float EnlargeFactor = 1.1f;

    public static RawCheckbox ToRawCheckbox(this ExtendedBlob blob, float confidence, bool isChecked)
    {
        var box = blob.Rectangle.ToBox().Enlarge(EnlargeFactor);
        // Corner points are taken in reversed order before the polygon is built, which flips its
        // winding relative to the blob.
        var poly = blob.CornerPoints.Reverse().ToPolygon().Enlarge(EnlargeFactor);

        return new(isChecked, box, poly, confidence);
    }
}
