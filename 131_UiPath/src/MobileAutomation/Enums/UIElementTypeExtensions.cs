/*
 * Translates a UI element type into an auto-anchor element type and into the selection purpose an
 * activity should use. Both are plain switches; unlisted types fall back to None for anchors and
 * to Tap for purposes.
 */
using UiPath.Core.Activities.Anchor2;
using UiPath.Shared.Anchor2.AutoAnchor.Contracts;

namespace UiPath.MobileAutomation.Enums
{
    internal static class UIElementTypeExtensions
    {
        public static AutoAnchorElementType ToAutoAnchorElementType(this UIElementType elementType)
        {
            switch (elementType)
            {
                case UIElementType.Icon: return AutoAnchorElementType.Icon;
                case UIElementType.ArrowButton: return AutoAnchorElementType.ArrowButton;
                case UIElementType.Button: return AutoAnchorElementType.Button;
                case UIElementType.CheckBox: return AutoAnchorElementType.CheckBox;
                // DropDown, InputBox and InputBoxPassword all collapse to InputBox, so anchor
                // logic treats them alike.
                case UIElementType.DropDown:
                case UIElementType.InputBox:
                case UIElementType.InputBoxPassword: return AutoAnchorElementType.InputBox;
                case UIElementType.RadioButton: return AutoAnchorElementType.RadioButton;
                case UIElementType.Text: return AutoAnchorElementType.Text;
                case UIElementType.Cell: return AutoAnchorElementType.Cell;
                default: return AutoAnchorElementType.None;
            }
        }

        public static SelectionPurpose ToActivityType(this UIElementType elementType)
        {
            switch (elementType)
            {
                // Check boxes and drop-downs both map to SetSelectedItems; input boxes, password
                // ones included, map to SetText.
                case UIElementType.CheckBox:
                    return SelectionPurpose.SetSelectedItems;
                case UIElementType.DropDown:
                    return SelectionPurpose.SetSelectedItems;
                case UIElementType.InputBox:
                case UIElementType.InputBoxPassword:
                    return SelectionPurpose.SetText;
                // Icon and Cell have explicit cases but give the same Tap as the default branch.
                case UIElementType.Icon:
                case UIElementType.Cell:
                    return SelectionPurpose.Tap;
                default:
                    return SelectionPurpose.Tap;
            }
        }
    }
}
