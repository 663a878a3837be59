using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Automation.Plugin.Workflow.Satellite.Contracts
{
    /// <summary>
    /// Can be used to initialize a <see cref="System.MarshalByRefObject"/> implementation with a service host.
    /// </summary>
    public interface IInitializeWithServiceHost
    {
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="serviceHost">The service host.</param>
        void Initialize(IServiceHost serviceHost);
    }
}
