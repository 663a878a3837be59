namespace UiPath.Core.Licensing
{
    /// <summary>
    /// The folders a licence file may be in, in the order they are searched; the current one is
    /// where the licence is read and written.
    /// </summary>
    public interface ILocationProvider
    {
        string LicenseFileName { get; }

        string FolderPathByPolicy { get; }

        string FilePathByPolicy { get; }

        /// <summary>
        /// Moves to the next folder; false when the current one is the last.
        /// </summary>
        bool CanMoveToNext();
    }
}
