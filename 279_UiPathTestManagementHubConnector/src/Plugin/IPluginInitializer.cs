/*
 * Lets a plugin register its parts through an IPluginBuilder; each initializer also exposes an
 * integer Priority.
 */
namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;

public interface IPluginInitializer
{
    int Priority { get; }

    void Initialize(IPluginBuilder pluginBuilder);
}
