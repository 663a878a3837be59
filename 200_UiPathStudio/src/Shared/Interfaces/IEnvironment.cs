namespace UiPath.Studio.Shared.Interfaces
{
    /// <summary>
    /// The process environment.
    /// </summary>
    public interface IEnvironment
    {
        string CurrentDirectory { get; }

        string GetFolderPath(System.Environment.SpecialFolder folder);
    }
}
