using System.Threading.Tasks;

namespace UiPath.Studio.Contracts.Desktop.LegacyStudio
{
    /// <summary>
    /// What the legacy studio does when the standard studio asks it over IPC: each answer is null
    /// when the studio is not ready to run it.
    /// </summary>
    public interface ILegacyStudioOperations
    {
        Task<bool?> Close(bool force);

        Task<bool?> OpenProjectInLegacyStudio(string projectPath);
    }

    /// <summary>
    /// What the legacy studio asks of the standard studio: each answer is null or false when the
    /// standard studio can't be reached.
    /// </summary>
    public interface IStandardStudioOperations
    {
        Task<bool?> OpenProjectInStandardStudio(string projectPath);

        Task<bool?> ShowStandardStudioStartPage();
    }
}
