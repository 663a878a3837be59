/*
 * Builds a loader-side service from an extensions DLL by reflection. The assembly is loaded from
 * the given path, and the service type is looked up by its full name. An instance is then
 * constructed with positional arguments taken from the stored config, and the result is wrapped
 * through Adapt. Each failure after loading ends in a null return rather than an exception, but an
 * exception thrown by LoadFrom itself is outside the try and reaches the caller.
 */
using System.Diagnostics;
using System.Reflection;

using Log = UiPath.Driver.Shared.Logger.Log;

namespace UiPath.DriverExtensions.Loader.Adapters.Contracts.BackCompat
{
    internal class DriverExtensionsServiceLegacyFactory
    {
        private DriverExtensionsServiceConfig _config;
        
        public DriverExtensionsServiceLegacyFactory(DriverExtensionsServiceConfig config)
        {
            _config = config;
        }

        public IDriverExtensionsService GetDriverExtensionsService(string driverExtensionsDll)
        {
            Assembly assembly = Assembly.LoadFrom(driverExtensionsDll);

            if (assembly is null)
            {
                Log.Error("Failed to load the DriverExtensions assembly");
                return null;
            }

            // Errors from type lookup, constructor binding or the constructor body, such as
            // MissingMethodException when no constructor fits the arguments, go to Trace and
            // become null.
            try
            {
                return ResolveAssemblyAndGetDriverExtensionsServiceWithConstructor(assembly);
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.Message);
                return null;
            }
        }

        internal IDriverExtensionsService ResolveAssemblyAndGetDriverExtensionsServiceWithConstructor(Assembly assembly)
        {
            const string fullTypeName = "UiPath.DriverExtensions.DriverExtensionsService";
            if (!(assembly.GetType(fullTypeName) is { } type))
            {
                Log.Error("Failed to get the type of DriverExtensionsService from the DriverExtensions assembly");
                return null;
            }

            // The order must match the target constructor's parameter list, because
            // Activator.CreateInstance binds by position and type; a null entry fits any
            // reference-type parameter.
            var constructorParameters = new object[]
            {
                _config.ToDriverExtensionsConstants(),
                _config.UserInterface?.ToDriverExtensions(_config.EnableCompletionMessages),
                _config.Logger?.ToDriverExtensions(),
                // Silence prompt-related arguments
                _config.IsSilent,
                // Telemetry argument
                _config.TelemetryClient,
                null,
                null,
                // Language argument
                _config.Language
            };

            // An instance that does not implement the DriverExtensions interface gives null
            // without any log entry.
            if (!(Activator.CreateInstance(type, constructorParameters) is DriverExtensions.IDriverExtensionsService driverExtensionsService))
            {
                return null;
            }

            return driverExtensionsService.Adapt();
        }
    }
}
