namespace UiPath.Studio.Contracts.EnvironmentSync
{
    /// <summary>Follows the studio's events and moves the current directory with them.</summary>
    public interface ICurrentDirectoryHandler
    {
    }
}
