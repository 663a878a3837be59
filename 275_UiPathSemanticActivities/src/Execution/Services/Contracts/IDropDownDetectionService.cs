/*
 * Locates a dropdown's options area, either from candidate rectangles or by comparing bitmaps
 * taken before and after opening, under a timeout.
 */
using System.Drawing;
using System.Threading.Tasks;
using UiPath.UIAutomationNext;

namespace UiPath.Semantic.Activities.Execution.Services.Contracts;

internal interface IDropDownDetectionService
{
    Rectangle GetDropDownOptionsArea(Rectangle[] candidateAreas, Rectangle dropdownArea, TimeoutToken timeoutToken);

    Task<Rectangle> GetDropDownOptionsAreaAsync(Bitmap beforeOpen, Bitmap afterOpen, Rectangle dropdownArea, TimeoutToken timeoutToken);
}
