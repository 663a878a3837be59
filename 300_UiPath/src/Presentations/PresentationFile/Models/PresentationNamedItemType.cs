namespace UiPath.Presentations.PresentationFile.Models
{
    /// <summary>
    /// Kinds of named items offered for autocompletion. The second names of the OLE objects and of the document are
    /// those that other callers use for the same kinds.
    /// </summary>
    public enum PresentationNamedItemType
    {
        Slide,
        Shape,
        Picture,
        Video,
        Audio,
        Chart,
        Layout,
        SlideMaster,
        OleObjectEmbedded,
        OleObjectLinked,
        Table,
        PlaceholderMedia,
        PlaceholderObject,
        PlaceholderPicture,
        PlaceholderTable,
        PptDocument,
        EmbeddedOleObject = OleObjectEmbedded,
        LinkedOleObject = OleObjectLinked,
        PowerPointDocument = PptDocument,
    }
}
