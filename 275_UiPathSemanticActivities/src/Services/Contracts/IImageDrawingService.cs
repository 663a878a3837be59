/*
 * Draws value and optional key rectangles onto a base64 image, returning a string.
 */
using System.Collections.Generic;
using System.Drawing;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IImageDrawingService
    {
        string DrawElements(string imageBase64, IEnumerable<Rectangle> valueAreas, IEnumerable<Rectangle> keyAreas = null);
    }
}
