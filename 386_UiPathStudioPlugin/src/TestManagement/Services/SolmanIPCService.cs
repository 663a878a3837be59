/*
 * Hosts a named-pipe IPC endpoint through which Solman calls into Studio. StartHost first checks
 * the registry for the installed COM component, then probes the pipe so a second host is not
 * started. Only then does it run a host that exposes StudioService, which forwards calls to
 * ISolmanService. The awaited StartHost task stays pending until the host stops or Dispose
 * completes the shared dispose signal. Changes to the active flag are raised through the
 * dispatcher service.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.ComponentModel;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Interfaces.SolutionManager;
using UiPath.Studio.Plugin.TMH.Services;
using ExceptionMethods = UiPath.Shared.ExceptionMethods;

namespace UiPath.Studio.Plugin.TestManagement.Services
{
    public class SolmanIPCService : ISolmanIPCService
    {
        /// <summary>
        /// Backing field; write it only through the property so listeners are notified.
        /// </summary>
        private bool _solmanIntegrationIsActive;
        private const string SolmanPipeName = "Studio_Solman";
        /// <summary>
        /// Seconds, converted with TimeSpan.FromSeconds; this bounds how long the existence probe
        /// waits.
        /// </summary>
        private const int SolmanIsAliveCheckTimeout = 2;
        private const int SolmanTimeout = 2;
        private const string COMGuid = "D2F017C1-77E4-4903-A04D-F13B94466975";
        private const string COMClassKey = "UiPath.SAP.SolutionManager";

        private readonly CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Completed by Dispose; StartHost awaits it together with the host task, so disposing ends
        /// a running StartHost.
        /// </summary>
        private readonly TaskCompletionSource<bool> _disposeEvent;
        private readonly IServiceLocator _serviceLocator;
        private readonly IDispatcherService _dispatcherService;
        private readonly IRegistry _registry;

        public SolmanIPCService(IServiceLocator serviceLocator, IDispatcherService dispatcherService, IRegistry registry)
        {
            _serviceLocator = serviceLocator;
            _dispatcherService = dispatcherService;
            _registry = registry;

            _cancellationTokenSource = new CancellationTokenSource();
            _disposeEvent = new TaskCompletionSource<bool>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool SolmanIntegrationIsActive
        {
            get => _solmanIntegrationIsActive;
            private set
            {
                _solmanIntegrationIsActive = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Returns false without hosting when the component is not installed or another host
        /// already answers on the pipe. Returns true only after hosting has ended.
        /// </summary>
        public async Task<bool> StartHost()
        {
            if (!SolmanIntegrationEnabled())
            {
                return false;
            }
            if (await HostExists())
            {
                return false;
            }
            // Set before the host is built, so listeners see integration as active for the whole
            // hosting period.
            SolmanIntegrationIsActive = true;
            var services = ConfigureHostServices();
            // Limits pipe access to the current user's account; each request may take up to
            // SolmanTimeout seconds.
            var pipeSettings = new NamedPipeSettings(SolmanPipeName)
            {
                RequestTimeout = TimeSpan.FromSeconds(SolmanTimeout),
                AccessControl = (security) => { security.AllowCurrentUser(); }
            };
            var hostBuilder =
            new ServiceHostBuilder(services)
                .UseNamedPipes(pipeSettings)
                .AddEndpoint<IStudioService, IStudioServiceCallback>(new StudioService(_serviceLocator.ResolveType<ISolmanService>()));
            var host = hostBuilder.Build();
            var task = host.RunAsync();
            // WhenAny does not rethrow a faulted host task, so a crashed host also reaches the
            // cleanup below and StartHost still returns true.
            await Task.WhenAny(task, _disposeEvent.Task);
            host.Dispose();
            _cancellationTokenSource.Cancel();
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When isDisposing is false nothing is released.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // Unblocks a pending StartHost, which then disposes the host.
                _disposeEvent.SetResult(true);
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
                SolmanIntegrationIsActive = false;
            }
        }

        /// <summary>
        /// Returns true only when the class key exists, its InprocServer32 key exists and that key
        /// holds an Assembly value. Any registry exception is traced and yields false.
        /// </summary>
        private bool SolmanIntegrationEnabled()
        {
            try
            {
                var key = _registry.ClassesRoot.OpenSubKey(COMClassKey, false);
                if (key == null)
                {
                    //Solman Integration not installed.
                    return false;
                }
                var dllKey = _registry.ClassesRoot.OpenSubKey(@"\Wow6432Node\CLSID\{D2F017C1-77E4-4903-A04D-F13B94466975}\InprocServer32", false);
                if (dllKey == null)
                {
                    return false;
                }
                // Assembly value because the key only points to the dll that is registered to COM, not if it's actually registered.
                return dllKey.GetValue("Assembly") != null;
            }
            catch (Exception ex)
            {
                ExceptionMethods.Trace(ex);
                return false;
            }
        }

        /// <summary>
        /// Calls IsAlive on the same pipe name; a running StudioService answers true. With no host,
        /// the call fails after the two-second request timeout or with another exception, both
        /// giving false, so StartHost waits briefly before hosting.
        /// </summary>
        private async Task<bool> HostExists()
        {
            var exists = false;
            var client = new NamedPipeClientBuilder<IStudioService>(SolmanPipeName)
                .RequestTimeout(TimeSpan.FromSeconds(SolmanIsAliveCheckTimeout))
                .Build();
            try
            {
                exists = (await client.IsAlive());
            }
            catch (TimeoutException)
            {
                exists = false;
            }
            catch (Exception ex)
            {
                ExceptionMethods.Trace(ex);
                exists = false;
            }
            return exists;
        }

        /// <summary>
        /// Service provider with IPC, logging and a StudioService singleton; the endpoint itself is
        /// registered above with an explicit instance.
        /// </summary>
        private static IServiceProvider ConfigureHostServices()
        {
            return new ServiceCollection()
                .AddIpc()
                .AddLogging()
                .AddSingleton<IStudioService, StudioService>()
                .BuildServiceProvider();
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                _dispatcherService.Invoke(() => { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }, true);
            }
        }
    }
}
