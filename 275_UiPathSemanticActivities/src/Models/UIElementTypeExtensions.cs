using UiPath.Shared.Anchor2.AutoAnchor.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// The auto-anchor element types of the UI element types.
    /// </summary>
    internal static class UIElementTypeExtensions
    {
        public static AutoAnchorElementType ToAutoAnchorElementType(this UIElementType elementType)
        {
            switch (elementType)
            {
                case UIElementType.Button:
                    return AutoAnchorElementType.Button;
                case UIElementType.CheckBox:
                case UIElementType.Checkbox:
                case UIElementType.Toggle:
                    return AutoAnchorElementType.CheckBox;
                case UIElementType.Radio:
                case UIElementType.RadioButton:
                    return AutoAnchorElementType.RadioButton;
                case UIElementType.Input:
                case UIElementType.InputBox:
                case UIElementType.InputField:
                case UIElementType.InputText:
                case UIElementType.TextBox:
                case UIElementType.TextField:
                case UIElementType.ComboBox:
                case UIElementType.Combobox:
                case UIElementType.DropDown:
                case UIElementType.Dropdown:
                    return AutoAnchorElementType.InputBox;
                case UIElementType.Icon:
                case UIElementType.Image:
                    return AutoAnchorElementType.Icon;
                case UIElementType.Text:
                case UIElementType.RawText:
                case UIElementType.TextNode:
                case UIElementType.ClickableText:
                case UIElementType.Label:
                case UIElementType.Link:
                    return AutoAnchorElementType.Text;
                default:
                    return AutoAnchorElementType.None;
            }
        }
    }
}
