namespace UiPath.Studio.Shared.Interfaces
{
    /// <summary>
    /// Gives a path the letter case it has on disk.
    /// </summary>
    public interface ICaseSensitivePathService
    {
        /// <summary>
        /// The full path with each existing part spelt as on disk; the parts that don't exist keep the
        /// case given.
        /// </summary>
        string Resolve(string path);
    }
}
