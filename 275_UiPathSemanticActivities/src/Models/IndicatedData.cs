/*
 * An immutable snapshot of an indication: its node, file page and image with a scaled form. Only
 * ImageScaledBase64 can still be set after construction.
 */
using System.Drawing;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Models
{
    internal record IndicatedData : IIndicatedData
    {
        public IUiNodeX Node { get; init; }
        public string FilePath { get; init; }
        public int FilePageIndex { get; init; }
        public string ImageBase64 { get; init; }

        public Size ImageSize { get; init; }
        public float ImageScale { get; init; }
        public string ImageScaledBase64 { get; set; }
    }
}
