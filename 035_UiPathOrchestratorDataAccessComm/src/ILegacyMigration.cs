/*
 * Contract for legacy migrations that are initialized with a connection string and a settings
 * provider.
 */
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.DataAccess.Common
{
    public interface ILegacyMigration
    {
        void Initialize(string connectionString, ISettingsProvider settingsProvider);
    }
}
