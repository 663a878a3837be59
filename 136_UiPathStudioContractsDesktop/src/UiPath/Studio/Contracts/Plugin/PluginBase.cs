using System;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts.Plugin
{
    /// <summary>
    /// Base of a studio plug-in: its name, version and start, and its disposal.
    /// </summary>
    public abstract class PluginBase : IDisposable
    {
        protected readonly IApplicationInfoService _applicationInfoService;

        protected PluginBase(IApplicationInfoService applicationInfoService)
        {
            _applicationInfoService = applicationInfoService;
        }

        public abstract string Name { get; }

        public abstract Version Version { get; }

        protected abstract Task Initialize();

        /// <summary>Adds the plug-in's controls to the studio's window.</summary>
        protected virtual void ConstructUI()
        {
        }

        /// <summary>Registers the plug-in's services that the studio's window uses.</summary>
        protected virtual void ConstructUIServices()
        {
        }

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// A plug-in told when the services of every plug-in are registered.
    /// </summary>
    public interface IStudioPluginRegistrationObserver
    {
        void NotifyAllPluginServicesRegistered();
    }
}
