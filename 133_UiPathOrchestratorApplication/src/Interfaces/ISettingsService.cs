using System.Threading.Tasks;

namespace UiPath.Orchestrator.Application.Interfaces
{
    /// <summary>
    /// The settings of the session's tenant; the host registers it.
    /// </summary>
    public interface ISettingsService
    {
        Task<string> GetSettingValueAsync(string name);
    }
}
