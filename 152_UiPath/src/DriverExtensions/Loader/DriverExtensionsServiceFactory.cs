namespace UiPath.DriverExtensions.Loader
{
    using System;
    using System.IO;
    using System.Reflection;
    using UiPath.Driver.Shared.Logger;
    using UiPath.DriverExtensions.Loader.Adapters;
    using UiPath.DriverExtensions.Loader.Adapters.Contracts.BackCompat;

    /// <summary>
    /// Driver Extensions Service Factory.
    /// </summary>
    public class DriverExtensionsServiceFactory
    {
        /// <summary>
        /// The file name is also used as the match key in the resolver, so it has to stay equal to
        /// the assembly's simple name plus ".dll".
        /// </summary>
        internal static readonly string s_driverExtensionsDllFileName = "UiPath.DriverExtensions.dll";

        private readonly DriverExtensionsServiceConfig _config;

        private DriverExtensionsServiceFactory(DriverExtensionsServiceConfig config)
        {
            this._config = config;
        }

        /// <summary>
        /// Creates a driver extensions service factory for the given configuration.
        /// </summary>
        /// <returns>The factory, or null when the configuration is invalid.</returns>
        public static DriverExtensionsServiceFactory? WithConfig(DriverExtensionsServiceConfig config)
        {
            // Invalid configurations are reported as null rather than as an exception, so callers
            // must check the result.
            if (!config.IsValid())
            {
                Log.Error("The configuration is invalid");
                return null;
            }

            return new DriverExtensionsServiceFactory(config);
        }

        /// <summary>
        /// Gets the driver extensions service via a factory, or in the absence of a factory, via an adapter.
        /// </summary>
        /// <returns>An instance of <see cref="IDriverExtensionsService"/>.</returns>
        public IDriverExtensionsService? GetDriverExtensionsService()
        {
            var driverExtensionsDllFilePath = this.GetFullAssemblyFilePath(s_driverExtensionsDllFileName);

            if (driverExtensionsDllFilePath is null)
            {
                Log.Error($"The {s_driverExtensionsDllFileName} assembly file was not found");
                return null;
            }

            // The expected path: try getting the service via the new factory (most recent build).
            IDriverExtensionsService? driverExtensionsService = this.GetDriverExtensionsServiceWithFactory(driverExtensionsDllFilePath);

            // A null result covers both a factory that returned nothing and any exception,
            // including load failures against an older build that has no such factory; both fall
            // through to the legacy path.
            if (driverExtensionsService != null)
            {
                return driverExtensionsService;
            }

            // Fallback path: we get the service via the old back compatible build.
            var driverExtensionsServiceLegacyFactory = new DriverExtensionsServiceLegacyFactory(this._config);
            return driverExtensionsServiceLegacyFactory.GetDriverExtensionsService(driverExtensionsDllFilePath);
        }

        // Internal. Do not call directly. Use GetDriverExtensionsService.
        internal IDriverExtensionsService? GetDriverExtensionsServiceWithFactory(string driverExtensionsDll)
        {
            // The handler captures the resolved path so the runtime can find the DLL outside the
            // application's probing folders.
            ResolveEventHandler resolveAssemblyFile =
                (object sender, ResolveEventArgs args) =>
                {
                    return HandleAssembleResolveEvent(sender, args, driverExtensionsDll);
                };

            // The resolver has to be registered before the call below, because the JIT resolves
            // DriverExtensions types when that method is compiled, not when this line runs.
            AppDomain.CurrentDomain.AssemblyResolve += resolveAssemblyFile;

            try
            {
                return this.ResolveAssemblyAndGetDriverExtensionsServiceWithFactory();
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                return null;
            }
            finally
            {
                // Always removed, so repeated calls do not stack handlers on the process-wide
                // event.
                AppDomain.CurrentDomain.AssemblyResolve -= resolveAssemblyFile;
            }
        }

        // Internal. Do not call directly. Use GetDriverExtensionsService.
        internal IDriverExtensionsService? ResolveAssemblyAndGetDriverExtensionsServiceWithFactory()
        {
            // Obtain an instance of DriverExtensionsService from the factory.
            DriverExtensions.DriverExtensionsServiceConfig driverExtensionsConfig = this._config.ToDriverExtensions();
            DriverExtensions.IDriverExtensionsService? driverExtensionsService
                = new DriverExtensions.DriverExtensionsServiceFactory().Build(driverExtensionsConfig);

            if (driverExtensionsService is null)
            {
                return null;
            }

            // Wrap the DriverExtensionsService into a loader adapter.
            return driverExtensionsService.Adapt();
        }

        // It is called when the runtime fails to load the UiPath.DriverExtensions.dll dependency.
        // We need to specify the path where this dependency is located.
        private static Assembly? HandleAssembleResolveEvent(object sender, ResolveEventArgs args, string dllFilePath)
        {
            var assemblyName = new AssemblyName(args.Name).Name ?? string.Empty;

            Log.Info($"Attempting to resolve the assembly file {assemblyName}");

            // AssemblyName.Name has no extension, so ".dll" is appended before comparing it with
            // the file name.
            assemblyName += ".dll";

            // Only this one assembly is served; returning null lets other resolvers or the default
            // failure handle everything else.
            if (assemblyName != s_driverExtensionsDllFileName)
            {
                Log.Info($"The requested assembly file {assemblyName} is not managed by this resolver");
                return null;
            }

            Log.Info($"Load the assembly from the path: {dllFilePath}");

            // LoadFrom loads into the load-from context; its dependencies next to it can then be
            // found from that folder.
            return Assembly.LoadFrom(dllFilePath);
        }

        /// <summary>
        /// Only the configured DriverExtensionsDirectory is checked; there is no search of other
        /// locations.
        /// </summary>
        internal string? GetFullAssemblyFilePath(string assemblyName)
        {
            var fullAssemblyFilePath = Path.Combine(this._config.DriverExtensionsDirectory, assemblyName);

            if (!File.Exists(fullAssemblyFilePath))
            {
                Log.Error($"The assembly file does not exist: {fullAssemblyFilePath}");
                return null;
            }

            return fullAssemblyFilePath;
        }
    }
}
