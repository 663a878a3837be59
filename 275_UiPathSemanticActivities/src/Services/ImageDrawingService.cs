/*
 * Draws highlight rectangles onto a base64-encoded image and returns the edited image as base64.
 * Value areas are drawn first in the anchor colour and key areas after them in the target colour,
 * so a key highlight is painted over a value highlight where they overlap. Duplicate rectangles
 * are removed with Distinct, and a null collection is skipped.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UiPath.Shared.Recorder.Services;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Services
{
    internal class ImageDrawingService : Contracts.IImageDrawingService
    {
        public string DrawElements(string imageBase64, 
            IEnumerable<Rectangle> areas, IEnumerable<Rectangle> keyAreas)
        {
            using (var image = imageBase64.Base64ToImage())
            using (var valueBorderPen = new Pen(SelectionElementColors.Anchor, 2.0f))
            using (var valueFillBrush = new SolidBrush(SelectionElementColors.GetFillColor(SelectionElementColors.Anchor)))
            using (var keyBorderPen = new Pen(SelectionElementColors.Target, 2.0f))
            using (var keyFillBrush = new SolidBrush(SelectionElementColors.GetFillColor(SelectionElementColors.Target)))
            using (var g = Graphics.FromImage(image))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                // First draw the value ones. And then draw the key ones
                areas?.Distinct().ForEach(a => DrawElement(g, valueBorderPen, valueFillBrush, a));
                keyAreas?.Distinct().ForEach(a => DrawElement(g, keyBorderPen, keyFillBrush, a));
                // The result is encoded before the using blocks dispose the image and drawing
                // objects.
                return image.ToBase64();
            }
        }

        private static void DrawElement(Graphics g, Pen border, Brush fill, Rectangle el)
        {
            // Size.IsEmpty is true only when both width and height are zero, so only such
            // rectangles are skipped.
            if (el.Size.IsEmpty)
                return;

            g.DrawRectangle(border, el);
            g.FillRectangle(fill, el);
        }
    }
}
