/*
 * A raw element from a PDF page with an optional PDF control, select item, anchor and hint; its
 * area can be shifted and then scaled.
 */
using System.Drawing;
using Newtonsoft.Json;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Models;

internal class RawPdfElement : RawElement, IRawPdfElement
{
    [JsonIgnore] public BitMiracle.Docotic.Pdf.PdfControl? Control { get; set; }

    [JsonIgnore] public ISelectItemInfo? SelectItemInfo { get; set; }

    #region Implementation of IRawElementWithAnchor

    public IRawElement? Anchor { get; set; }

    [JsonIgnore] public string? Hint { get; set; }

    #endregion

    public void UpdateArea(Point offsetPoint, double scaleFactor)
    {
        var area = this.Area;
        // Rectangle is a struct, so a local copy is shifted, then scaled and stored back.
        area.Offset(offsetPoint.X, offsetPoint.Y);
        this.Area = area.Scale(scaleFactor);
    }
}
