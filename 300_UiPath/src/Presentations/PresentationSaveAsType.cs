namespace UiPath.Presentations
{
    /// <summary>
    /// File formats a presentation is saved as. Automatic and PowerPoint keep the format of the file's extension.
    /// </summary>
    public enum PresentationSaveAsType
    {
        XmlPresentation,
        MacroEnabledPresentation,
        OldPresentation,
        Automatic,
        PowerPoint = Automatic,
    }
}
