/*
 * Classifies raw UI node elements by their element type. It also tests whether one element
 * contains another by passing both wrapped DOM elements and a fixed 0.9 to the DOM element's own
 * Contains.
 */
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class DOMRawUiNodeElementExtensions
    {
        public static bool IsInput(this DOMRawUiNodeElement element) => element.ElementType.IsInputElement();

        public static bool IsText(this DOMRawUiNodeElement element) => element.ElementType == UIElementType.Text;

        public static bool IsContainer(this DOMRawUiNodeElement element) => element.ElementType == UIElementType.Container;

        public static bool Contains(this DOMRawUiNodeElement e, DOMRawUiNodeElement other) =>
            e.DOMElement.Contains(other.DOMElement, 0.9);
    }
}
