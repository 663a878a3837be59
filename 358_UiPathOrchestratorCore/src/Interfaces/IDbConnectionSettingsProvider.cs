using System;

namespace UiPath.Orchestrator.Core.Interfaces
{
    /// <summary>
    /// Applies session settings (lock timeout, deadlock priority, read intent) to the database
    /// connections opened until the returned scope is disposed.
    /// </summary>
    public interface IDbConnectionSettingsProvider
    {
        IDisposable ApplyDbConnectionSettingsScope(DbConnectionSettings settings);
    }

    public class DbConnectionSettings
    {
        public TimeSpan? LockTimeout { get; set; }

        public int? DeadlockPriority { get; set; }

        public bool? ReadIntent { get; set; }
    }
}
