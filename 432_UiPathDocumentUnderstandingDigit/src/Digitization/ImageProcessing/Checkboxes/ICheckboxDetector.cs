/*
 * Contract for finding checkboxes in a rendered page part, given the page's skew angle, optionally
 * with relaxed conditions.
 */
using System.Collections.Generic;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.RawData;
using UiPath.DocumentUnderstanding.Digitizer.Preprocessing;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Checkboxes
{
    internal interface ICheckboxDetector
    {
        IReadOnlyList<RawCheckbox> DetectCheckboxes(PageRendererResults page, RawPagePart pagePart, float skewAngle,
            bool useRelaxedConditions = false);
    }
}
