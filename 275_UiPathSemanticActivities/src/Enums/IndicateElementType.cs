/*
 * Ways an element gets indicated, such as picking, clipboard, shortcut or active window.
 */
namespace UiPath.Semantic.Activities.Enums;

internal enum IndicateElementType
{
    Indicate,
    Clipboard,
    GlobalShortcut,
    Source,
    ActiveWindow
}
