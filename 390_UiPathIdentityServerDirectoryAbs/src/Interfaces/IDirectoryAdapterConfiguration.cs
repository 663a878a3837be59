using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Platform.Configuration.Abstractions;

namespace UiPath.IdentityServer.Directory.Abstractions.Interfaces
{
    /// <summary>
    /// Provides operation over the underlying directory
    /// </summary>
    public interface IDirectoryAdapterConfiguration : IDirectoryAdapter
    {
        /// <summary>
        /// Validates the configuration
        /// </summary>
        /// <returns>If configuration is valid or not</returns>
        Task<bool> ValidateConfigurationAsync(string adapterConfiguration);

        /// <summary>
        /// Initialize the adapter
        /// </summary>
        /// <returns>A task</returns>
        Task InitializeAsync(string adapterConfiguration);

        /// <summary>
        /// Gets the configuration of the adapter
        /// </summary>
        /// <returns>The list of parameters wrapped in <see cref="ConfigurationEntry" /> objects</returns>
        IEnumerable<ConfigurationEntry> GetConfiguration();
    }
}
