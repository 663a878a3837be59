/*
 * Anchored raw element taken from a PDF, carrying its PdfControl and select-item information.
 */
using BitMiracle.Docotic.Pdf;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Models
{
    internal interface IRawPdfElement : IRawElementWithAnchor
    {
        PdfControl Control { get; }

        ISelectItemInfo SelectItemInfo { get; }
    }
}
