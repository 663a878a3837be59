/*
 * Bundles an image for text recognition with its on-screen rectangle, an indicated UI node and
 * optional window handles.
 */
using System.Drawing;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Models
{
    internal class ComputerVisionOCRRequest
    {
        public Image Image { get; set; }
        public Rectangle ImageAreaOnScreen { get; set; }
        public IUiNodeX IndicatedNode { get; set; }
        public nint[] WindowHandles { get; set; } = null;
    }
}
