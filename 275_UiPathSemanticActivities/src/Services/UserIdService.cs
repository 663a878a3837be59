using UiPath.Semantic.Activities.Services.Contracts;
using Microsoft.Win32;

namespace UiPath.Semantic.Activities.Services
{
    /// <summary>
    ///     Uniquely identifies the user on their machine.
    ///     Could be used as a unique identifier (for the same machine and Windows user) for various features
    ///     including telemetry.
    /// </summary>
    internal class UserIdService : IUserIdService
    {
        private const string RegistryLocation = @"Software\UiPath";
        private const string RegistryKeyName = "SemanticUniqueId";
        private string? _userId;
        private bool _isFirstRun;
        /// <summary>
        /// Cached after the first read so the registry is hit once per instance.
        /// </summary>
        public string GetId() => _userId ??= EnsureUserId();
        /// <summary>
        /// Forces the registry lookup so the first-run flag is set before it is read.
        /// </summary>
        public bool IsFirstRun()
        {
            EnsureUserId();
            return _isFirstRun;
        }

        public Task InitializeAsync()
        {
            GetId();
            return Task.CompletedTask;
        }

        private string EnsureUserId()
        {
            // Per Windows user because it lives under HKEY_CURRENT_USER; it survives across
            // processes.
            string? userId = Registry.CurrentUser.OpenSubKey(RegistryLocation)?.GetValue(RegistryKeyName)?.ToString();
            
            if (userId is null)
            {
                // No stored value means first run on this machine for this user: a new GUID is
                // generated and persisted.
                userId = Guid.NewGuid().ToString();
                var registry = Registry.CurrentUser.CreateSubKey(RegistryLocation, true);
                registry.SetValue(RegistryKeyName, userId);
                _isFirstRun = true;
                registry.Close();
            }

            return userId;
        }
    }
}
