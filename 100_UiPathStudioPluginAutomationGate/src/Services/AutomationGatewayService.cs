/*
 * Loads satellite assemblies found beside the entry assembly, creates and initializes each
 * IAutomationSatellite they export, and serves the gateway HTTP module through a self-hosted Nancy
 * host. Start builds a child service locator, loads and initializes satellites, then opens the
 * host; Stop tears these down in reverse and resets its state so Start can run again. Satellites
 * receive this object as their locator and resolve services through the child locator.
 * IsInitialized, and so whether Start may run, depends only on whether the child locator exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Nancy.Hosting.Self;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.FileSystem;
using UiPath.Studio.Core.Plugins;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;
using UiPath.Studio.Plugin.AutomationGateway.Gateway;

namespace UiPath.Studio.Plugin.AutomationGateway.Services
{
    public sealed class AutomationGatewayService : IAutomationGatewayService, IAutomationSatelliteServiceLocator
    {
        const string SatelliteExtension = ".Satellite";
        
        public AutomationGatewayService(IExtendedFileSystem fileSystem, IServiceLocator locator, IPluginLoadContextManager pluginLoadContextManager)
        {
            _locator = locator;
            _fileSystem = fileSystem;
            _assemblyLoadContext = AssemblyLoadContext.GetLoadContext(typeof(AutomationGatewayService).Assembly);
        }

        public bool IsInitialized => _satelliteServiceLocator != null;

        public void Start(string uri)
        {
            // A second Start without an intervening Stop throws, since the child locator is still
            // set.
            if (IsInitialized)
            {
                throw new InvalidOperationException();
            }

            // Satellites are set up before the host starts, so the first request already sees
            // them; failures inside are traced and do not keep the host from starting.
            InitializeSatellites();
            InitHttpHost(uri);
        }

        public void Stop()
        {
            // The host stops first so no request runs while satellites are disposed; every step is
            // null-safe, so Stop also works if Start never ran.
            _host?.Stop();
            DisposeSatellites();
            _host?.Dispose();
            (_satelliteServiceLocator as IDisposable)?.Dispose();

            _host = null;
            _satelliteServiceLocator = null;
            // After Stop, GetActiveSatellites returns an empty list, ready for a later Start.
            _activeSatellites = new();
        }

        public IEnumerable<IAutomationSatellite> GetActiveSatellites() => _activeSatellites;

        /// <summary>
        /// Works only between Start and Stop; at other times the child locator is null and this
        /// call throws.
        /// </summary>
        public TService ResolveService<TService>() => _satelliteServiceLocator.ResolveType<TService>();

        private void InitHttpHost(string uri)
        {
            var hostConfig = new HostConfiguration { UrlReservations = new UrlReservations { CreateAutomatically = true } };
            _host = new NancyHost(new AutomationGatewayBootstrapper(this), hostConfig, new Uri(uri));
            _host.Start();
        }

        private void InitializeSatellites()
        {
            try
            {
                // Creating the child locator is what makes IsInitialized true, even if loading
                // satellites afterwards fails.
                _satelliteServiceLocator = _locator.CreateNew(locator => true);

                var potentialSatelliteFiles = GetPotentialSatelliteFiles();
                LoadAssembliesFrom(potentialSatelliteFiles);
    
                var automationSatelliteTypes = GetLoadedSatelliteTypes();
                InitializeSatellitesFromType(automationSatelliteTypes);
            }
            catch (Exception e)
            {
                e.Trace();
            }
        }

        private IEnumerable<IFileInfo> GetPotentialSatelliteFiles()
        {
            try
            {
                // Falls back to the executing assembly when the process has no managed entry
                // assembly.
                var entryAssemblyLocation = Assembly.GetEntryAssembly()?.Location ??
                                            Assembly.GetExecutingAssembly().Location;
                var currentDirectory = _fileSystem.Path.GetDirectoryName(entryAssemblyLocation);
                var extensionsDirectory = _fileSystem.Path.Combine(currentDirectory);
                // Matches names such as Foo.Satellite.dll in that directory only, not in
                // subdirectories.
                return _fileSystem.DirectoryInfo.New(extensionsDirectory).GetFiles($"*{SatelliteExtension}.dll");
            }
            catch (Exception e)
            {
                // A lookup failure yields no files, so Start goes on with no satellites.
                Trace.TraceError(e.ToString());
                return Array.Empty<IFileInfo>();
            }
        }
        
        private void LoadAssembliesFrom(IEnumerable<IFileInfo> dllFiles)
        {
            foreach (var file in dllFiles)
            {
                try
                {
                    // Assemblies load into this plugin's own context, so their
                    // IAutomationSatellite is the same type checked against later; a bad file is
                    // traced and skipped without stopping the rest.
                    _assemblyLoadContext.LoadFromAssemblyPath(file.FullName);
                }
                catch (Exception e)
                {
                    e.Trace();
                }
            }
        }
    
        private IEnumerable<Type> GetLoadedSatelliteTypes()
        {
            // Scans every assembly in the context, not only those just loaded, keeping ones whose
            // simple name ends in .Satellite: Foo.Satellite passes, Foo.Satellites does not. The
            // query is lazy and runs when InitializeSatellitesFromType enumerates it.
            return _assemblyLoadContext.Assemblies
                .Where(a => a.GetName().Name.EndsWith(SatelliteExtension))
                .SelectMany(SafeGetExportedTypes)
                .Where(t => t != null)
                .Where(type => typeof(IAutomationSatellite).IsAssignableFrom(type) &&
                               !type.IsAbstract && !type.IsInterface);
        }
    
        private void InitializeSatellitesFromType(IEnumerable<Type> automationSatelliteTypes)
        {
            foreach (var satelliteType in automationSatelliteTypes)
            {
                try
                {
                    // Needs a public parameterless constructor; otherwise CreateInstance throws
                    // and the type is traced and skipped.
                    var satellite = Activator.CreateInstance(satelliteType) as IAutomationSatellite;
                    if (satellite is null)
                        continue;

                    InitializeAndAddToActiveSatellites(satellite);
                }
                catch (Exception e)
                {
                    e.Trace();
                }
            }
        }

        private void InitializeAndAddToActiveSatellites(IAutomationSatellite satellite)
        {
            try
            {
                // A satellite is listed only after Initialize succeeds; a failing one is disposed
                // here and never reaches DisposeSatellites.
                satellite.Initialize(this);
                _activeSatellites.Add(satellite);
            }
            catch (Exception e)
            {
                e.Trace();
                satellite.Dispose();
            }
        }
        
        private void DisposeSatellites()
        {
            foreach (var satellite in _activeSatellites)
            {
                try
                {
                    // Each satellite is disposed in its own try, so one failure does not stop the
                    // others.
                    satellite.Dispose();
                }
                catch (Exception e)
                {
                    e.Trace();
                }
            }
        }
        
        private IEnumerable<Type> SafeGetExportedTypes(Assembly assembly)
        {
            try
            {
                // An assembly whose types cannot be read contributes nothing instead of aborting
                // the whole scan.
                return assembly.GetExportedTypes();
            }
            catch (Exception e)
            {
                e.Trace();
                return Enumerable.Empty<Type>();
            }
        }
        
        private void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;

            // Set before Stop so a nested Dispose call returns at once.
            _isDisposed = true;

            if (disposing)
            {
                Stop();
                _host?.Dispose();
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private readonly IServiceLocator _locator;
        private IServiceLocator _satelliteServiceLocator;
        private NancyHost _host;
        
        private readonly IExtendedFileSystem _fileSystem;
        private readonly AssemblyLoadContext _assemblyLoadContext;

        private bool _isDisposed;
        private List<IAutomationSatellite> _activeSatellites = new();
    }
}
