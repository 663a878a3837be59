using System.Collections.Generic;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The shell's view of its loaded plug-ins: the service locators of the plug-ins that register a service.
    /// </summary>
    public interface ISimplifiedPluginManager
    {
        /// <summary>
        /// The locators of the plug-ins whose locator resolves TService; with enumerateTransitivePlugin, also
        /// those of the plug-ins that these load.
        /// </summary>
        IEnumerable<IServiceLocator> GetPluginLocatorsWithService<TService>(bool enumerateTransitivePlugin);
    }
}
