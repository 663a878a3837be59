using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace UiPath.ResourceBuilder.Config;

/// <summary>
/// This name is the same as Microsoft.Extensions.Configuration.IConfigurationBuilder, which this
/// file also imports, so a file that imports both namespaces must qualify which one it means.
/// </summary>
public interface IConfigurationBuilder
{
    /// <summary>
    /// The registrations that components add when Enabled is set.
    /// </summary>
    IServiceCollection Services { get; }
    /// <summary>
    /// Configuration that has already been built, read by components while they register.
    /// </summary>
    IConfiguration Configuration { get; }

    /// <summary>
    /// Controls whether the components should be added or not.
    /// </summary>
    bool Enabled { get; set; }

    /// <summary>
    /// Configuration is built using ConfigurationBuilder while GlobalProperties are used by the runtime for instance management.
    /// </summary>
    Dictionary<string, object> Properties { get; }

    /// <summary>
    /// Registers a callback which gets called within Configuration Builder's Complete method. Runtime is expected to override the Complete method and call all the callbacks which were added. 
    /// This is also why infrastructure components will most like need to register these callbacks. Library consumers (like CLI) who simply use the DI components will not need to call it.
    /// </summary>
    /// <param name="callback"></param>
    void RegisterOnCompleteCallback(Action<IConfigurationBuilder> callback);
}
