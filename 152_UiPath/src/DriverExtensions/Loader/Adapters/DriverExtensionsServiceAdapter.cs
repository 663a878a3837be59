/*
 * Exposes the library's extensions service through the loader's IDriverExtensionsService
 * interface. IsSilent and Language are forwarded unchanged. The status and handler getters convert
 * the installation scope, call the wrapped service and wrap a non-null result with Adapt; a null
 * from the library stays null. Every member goes through ExceptionGuard.Call. The async variants
 * await the library inside the guarded lambda, then adapt the result once the task has finished.
 */
namespace UiPath.DriverExtensions.Loader.Adapters
{
    using System.Threading.Tasks;

    /// <summary>
    /// DriverExtensions IDriverExtensionsService adapter.
    /// </summary>
    internal class DriverExtensionsServiceAdapter
        : IDriverExtensionsService
    {
        private DriverExtensions.IDriverExtensionsService _adaptee;

        /// <summary>
        /// Initializes a new instance of the <see cref="DriverExtensionsServiceAdapter"/> class.
        /// </summary>
        /// <param name="adaptee">IDriverExtensionsService to be adapted.</param>
        public DriverExtensionsServiceAdapter(DriverExtensions.IDriverExtensionsService adaptee)
        {
            this._adaptee = adaptee;
        }

        /// <inheritdoc />
        public bool IsSilent
        {
            get { return ExceptionGuard.Call(() => this._adaptee.IsSilent); }
        }

        /// <inheritdoc />
        public string? Language
        {
            // Null is passed through, matching the optional Language setting in the loader
            // configuration.
            get { return ExceptionGuard.Call(() => this._adaptee.Language); }
        }

        // Adaptee's method returns UiPath.DriverExtensions.InstallationStatus, which will be wrapped into a type of type IInstallationStatus.
        /// <inheritdoc/>
        public IInstallationStatus? GetInstallationStatus(InstallationScope installationScope)
        {
            // Because of the null-conditional Adapt, a missing status returns null rather than an
            // adapter around null.
            return ExceptionGuard.Call(() => this._adaptee.GetInstallationStatus(installationScope.ToDriverExtensions())?.Adapt());
        }

        // Adaptee's method returns UiPath.DriverExtensions.InstallationStatus, which will be wrapped into a type of type IInstallationStatus.
        /// <inheritdoc/>
        public async Task<IInstallationStatus?> GetInstallationStatusAsync(InstallationScope installationScope)
        {
            // The lambda is async, so both the library call and its await run inside the guarded
            // delegate. Adapt runs only after the status arrives.
            return await ExceptionGuard.Call(async () =>
            {
                var status = await this._adaptee.GetInstallationStatusAsync(installationScope.ToDriverExtensions());

                return status?.Adapt();
            });
        }

        /// <inheritdoc/>
        public IDriverExtensionsHandler? GetExtensionsHandler(InstallationScope installationScope)
        {
            return ExceptionGuard.Call(() =>
            {
                var handler = this._adaptee.GetExtensionsHandler(installationScope.ToDriverExtensions());
                return handler?.Adapt();
            });
        }

        /// <inheritdoc/>
        public async Task<IDriverExtensionsHandler?> GetExtensionsHandlerAsync(InstallationScope installationScope)
        {
            return await ExceptionGuard.Call(async () =>
            {
                var handler = await this._adaptee.GetExtensionsHandlerAsync(installationScope.ToDriverExtensions());
                return handler?.Adapt();
            });
        }

        /// <inheritdoc/>
        public IDriverExtensionsHandler? GetExtensionsHandlerFromJson(string statusJson)
        {
            // Unlike the other getters, no scope is converted. The JSON text goes to the library
            // unchanged, and a null handler stays null.
            return ExceptionGuard.Call(() =>
            {
                var handler = this._adaptee.GetExtensionsHandlerFromJson(statusJson);
                return handler?.Adapt();
            });
        }
    }
}
