/*
 * Shortcut kinds; None is 0 and the rest count up from Copy at 9000, so FixInMapper is 9005.
 */
namespace UiPath.ClipboardAI.Enums;
internal enum GlobalShortcutType
{
    None = 0,
    Copy = 9000,
    Paste,
    ExtractTable,
    RegionSelection,
    PasteWithMapper,
    FixInMapper,
}
