/*
 * Turns a rendered page and its text layout into a list of detected checkboxes. The interface
 * method takes the page's bitmap, correlation id and scale and calls the static overload. That
 * overload returns an empty list when the page part has neither words nor tokens. Otherwise it
 * runs a short-lived ImageCheckboxDetector, whose disposal releases its processed image.
 */
using System.Collections.Generic;
using System.Drawing;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.RawData;
using UiPath.DocumentUnderstanding.Digitizer.Preprocessing;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Checkboxes;

internal class CheckboxDetector : ICheckboxDetector
{
    public IReadOnlyList<RawCheckbox> DetectCheckboxes(PageRendererResults page, RawPagePart pagePart,
                                                       float skewAngle, bool useRelaxedCondition = false)
        => DetectCheckboxes(page.Bitmap, pagePart, skewAngle, page.CorrelationId, page.Scale, false);

    internal static IReadOnlyList<RawCheckbox> DetectCheckboxes(Bitmap bitmap, RawPagePart pagePart, float skewAngle,
                                                                string correlationId, double imageScaling = 1, bool useRelaxedCondition = false)
    {
        Check.NotNull(pagePart, nameof(pagePart));
        // An empty page part yields an empty list before any image processing is done.
        if (pagePart.Words.IsEmpty && pagePart.Tokens.IsEmpty)
            return new List<RawCheckbox>();
        // The detector is created per call and disposed on return, after DetectCheckboxes has
        // already materialized its list.
        using (var detector = new ImageCheckboxDetector(bitmap, pagePart, skewAngle, correlationId, imageScaling, useRelaxedCondition))
        {
            return detector.DetectCheckboxes(bitmap);
        }

    }
}
