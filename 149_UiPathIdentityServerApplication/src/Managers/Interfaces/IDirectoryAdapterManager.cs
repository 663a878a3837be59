using System.Collections.Generic;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.Platform.Configuration.Abstractions;

namespace UiPath.IdentityServer.Application.Managers.Interfaces
{
    public interface IDirectoryAdapterManager
    {
        void RegisterDirectoryAdapter(IDirectoryAdapterConfiguration directoryAdapter);

        IEnumerable<string> GetAvailableDirectoryAdapters();

        bool TryGetDirectoryAdapter(string identifier, out IDirectoryAdapterConfiguration directoryAdapter);

        IEnumerable<ConfigurationEntry> GetDirectoryAdapterConfiguration(string identifier);
    }
}
