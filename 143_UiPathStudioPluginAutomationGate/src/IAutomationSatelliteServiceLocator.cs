/*
 * Lets a satellite resolve any service by type through one generic method.
 */
namespace UiPath.Studio.Plugin.AutomationGateway.Contracts
{
    public interface IAutomationSatelliteServiceLocator
    {
        TService ResolveService<TService>();
    }
}
