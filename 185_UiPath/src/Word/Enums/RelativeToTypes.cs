namespace UiPath.Word.Enums
{
    /// <summary>Where a hyperlink goes: at a position in the document, or next to found text.</summary>
    public enum InsertHyperlinkRelativeToType
    {
        InsertHyperlinkRelativeToDocument,
        InsertHyperlinkRelativeToText
    }

    /// <summary>Where the clipboard is pasted: at a position in the document, or next to found text.</summary>
    public enum PasteRelativeToType
    {
        PasteFromClipboardRelativeToDocument,
        PasteFromClipboardRelativeToText
    }
}
