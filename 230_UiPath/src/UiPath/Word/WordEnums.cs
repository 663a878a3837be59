namespace UiPath.Word
{
    /// <summary>
    /// File formats a document is saved as. Doc keeps the format of the file's extension.
    /// </summary>
    public enum WordSaveAsType
    {
        XmlDocument,
        MacroEnabledDocument,
        OldDocument,
        WebPage,
        FilteredWebPage,
        RichText,
        PlainText,
        Doc,
    }

    /// <summary>
    /// Where inserted content goes: at the start or end of the document, or before, after or in place of the found
    /// text or bookmark. The second names are those that other callers use for the same places.
    /// </summary>
    public enum Position
    {
        Start,
        End,
        Before,
        After,
        Replace,
        BeginOfFile = Start,
        EndOfFile = End,
        StartOfText = Start,
        EndOfText = End,
        BeforeText = Before,
        AfterText = After,
        ReplaceText = Replace,
    }

    /// <summary>
    /// Which occurrences of the searched text are used.
    /// </summary>
    public enum Occurrence
    {
        First,
        Last,
        All,
        Specific,
        IncludeAll = All,
        ByIndex = Specific,
    }

    /// <summary>
    /// How the clipboard is pasted.
    /// </summary>
    public enum PasteOptionType
    {
        PasteFormatting,
        EmbedData,
        LinkData,
        Picture,
    }

    /// <summary>
    /// How the Word application is found: started or attached, or only attached (the document is then found by the
    /// arguments' window handle or path, else the active one). The second names are those that other callers use.
    /// </summary>
    public enum AttachMode
    {
        StartOrAttach,
        Attach,
        AttachOrThrowOnFail,
        Active = Attach,
        File = AttachOrThrowOnFail,
        WindowHandle = AttachOrThrowOnFail,
    }

    /// <summary>
    /// A sensitivity-label operation on a document; the values are those of the shared label operation it is cast to.
    /// </summary>
    public enum WordLabelOperation
    {
        None = 0,
        Add = 1,
        Clear = 2,
    }

    /// <summary>
    /// A document's sensitivity label: its id and the justification of a change.
    /// </summary>
    public interface IWordLabelObject
    {
        string LabelId { get; set; }
        string Justification { get; set; }
    }

    /// <summary>
    /// Where a Word call failed; a value may name, per COM error code, the message that replaces Word's own (see
    /// WordContextHelper). No codes are named in the sources, so Word's own message is kept.
    /// </summary>
    internal enum WordContext
    {
        Generic,
        DataTable,
    }
}
