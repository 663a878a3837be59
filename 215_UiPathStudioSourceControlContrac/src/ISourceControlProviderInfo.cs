using System.Threading.Tasks;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// How a source control provider presents itself: its name, its icon's resource key and a
    /// description of the connection of the opened project.
    /// </summary>
    public interface ISourceControlProviderInfo
    {
        string DisplayName { get; }

        string IconKey { get; }

        Task<string> GetConnectionDetails();
    }

    /// <summary>
    /// Tells which provider, if any, versions the current project.
    /// </summary>
    public interface ISourceControlInfoService
    {
        /// <summary>
        /// Returns null when the current project is not under source control.
        /// </summary>
        ISourceControlProviderInfo GetCurrentProjectSourceControlInfo();
    }
}
