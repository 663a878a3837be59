using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Plugin;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

/// <summary>
/// The connector types are the connector plugins that the plugin manager loaded; a type's key is
/// its ConnectorType name, compared without case.
/// </summary>
public class ConnectorModuleLoaderService : IConnectorModuleLoaderService
{
    private readonly IPluginManager _pluginManager;

    public ConnectorModuleLoaderService(IPluginManager pluginManager)
    {
        _pluginManager = pluginManager ?? throw new ArgumentNullException(nameof(pluginManager));
    }

    public IEnumerable<ConnectorTypeDto> GetLoadedConnectorTypes()
        => _pluginManager.GetPlugins<ConnectorPlugin>().Select(ToConnectorTypeDto).ToList();

    /// <summary>
    /// An unknown type is not found.
    /// </summary>
    public IEnumerable<FormFieldDto> GetConnectorDefaultConfiguration(string type)
        => (FindPlugin(type) ?? throw new CustomNotFoundException(ErrorCodes.NotFound_Connector, new KeyValuePair<string, object>(nameof(type), type)))
            .GetDefaultConfiguration();

    /// <summary>
    /// Null for a type that no loaded plugin has.
    /// </summary>
    public ConnectorTypeDto GetConnectorTypeDtoByType(string type)
        => FindPlugin(type) is { } plugin ? ToConnectorTypeDto(plugin) : null;

    private ConnectorPlugin FindPlugin(string type)
        => _pluginManager.GetPlugins<ConnectorPlugin>()
            .FirstOrDefault(plugin => string.Equals(plugin.ConnectorType.ToString(), type, StringComparison.OrdinalIgnoreCase));

    private static ConnectorTypeDto ToConnectorTypeDto(ConnectorPlugin plugin) => new ConnectorTypeDto
    {
        Name = plugin.ConnectorType.ToString(),
        DisplayName = plugin.DisplayName,
        Description = plugin.Description,
        Image = plugin.Image,
        Capabilities = plugin.GetDefaultCapabilities()
    };
}
