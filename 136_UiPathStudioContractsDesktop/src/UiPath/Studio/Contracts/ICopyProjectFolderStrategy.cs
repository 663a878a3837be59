namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// Copies a project folder to a new place (leaving out what belongs to the old one only).
    /// </summary>
    public interface ICopyProjectFolderStrategy
    {
        void Copy(string sourceDirectory, string targetDirectory, bool overwrite);
    }
}
