namespace UiPath.TorvaVio.WPF.Dialog
{
    /// <summary>
    /// The files that an open-file dialog lists.
    /// </summary>
    public enum FileFilter
    {
        None,
        Json,
        JsonFile = Json,
        JsonFilesOnly
    }
}
