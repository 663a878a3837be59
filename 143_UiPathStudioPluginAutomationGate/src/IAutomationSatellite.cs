/*
 * Defines a disposable satellite contract: it is initialized with a service locator and registers
 * routes through IRouteRegistration.
 */
using System;

namespace UiPath.Studio.Plugin.AutomationGateway.Contracts
{
    public interface IAutomationSatellite : IDisposable
    {
        void Initialize(IAutomationSatelliteServiceLocator satelliteServiceLocator);
        void RegisterRoutes(IRouteRegistration routeRegistration);
    }
}
