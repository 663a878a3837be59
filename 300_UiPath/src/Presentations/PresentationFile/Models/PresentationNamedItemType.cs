namespace UiPath.Presentations.PresentationFile.Models
{
    /// <summary>
    /// Kinds of named items offered for autocompletion. The second names of the OLE objects are those that other
    /// callers use for the same kinds; the PowerPoint document is a kind of its own beside the .pptx document (the
    /// designers' icon map, part 379, keys both).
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
        PowerPointDocument,
    }
}
