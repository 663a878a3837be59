/*
 * Exposes a library extensions handler through the loader's IDriverExtensionsHandler interface.
 * Each member converts the loader enums to library enums and forwards the call to the wrapped
 * handler inside ExceptionGuard.Call. Results that are library types are wrapped with Adapt before
 * they are returned. The async members hand the library's task to the guard and await it in this
 * class.
 */
namespace UiPath.DriverExtensions.Loader.Adapters
{
    using System.Threading.Tasks;

    /// <summary>
    /// DriverExtensions IDriverExtensionsHandler adapter.
    /// </summary>
    internal class DriverExtensionsHandlerAdapter
        : IDriverExtensionsHandler
    {
        /// <summary>
        /// Set once in the constructor and used by every member.
        /// </summary>
        private DriverExtensions.IDriverExtensionsHandler _adaptee;

        /// <summary>
        /// Initializes a new instance of the <see cref="DriverExtensionsHandlerAdapter"/> class.
        /// </summary>
        /// <param name="adaptee">IDriverExtensionsService to be adapted.</param>
        public DriverExtensionsHandlerAdapter(DriverExtensions.IDriverExtensionsHandler adaptee)
        {
            this._adaptee = adaptee;
        }

        /// <inheritdoc/>
        public IInstallationStatus InstallationStatus
        {
            get
            {
                // The status is fetched and wrapped again on every read, so each access returns a
                // new adapter.
                return ExceptionGuard.Call(() => this._adaptee.InstallationStatus.Adapt());
            }
        }

        /// <inheritdoc/>
        public void SetDefaultInstallMethod(ExtensionType extensionType, InstallMethodName methodName)
        {
            ExceptionGuard.Call(() => this._adaptee.SetDefaultInstallMethod(extensionType.ToDriverExtensions(), methodName.ToDriverExtensions()));
        }

        /// <inheritdoc/>
        public bool InstallExtension(ExtensionType extensionType, InstallMethodName methodName = InstallMethodName.None)
        {
            // When the caller omits methodName, None is converted and passed like any other value.
            return ExceptionGuard.Call(() => this._adaptee.InstallExtension(extensionType.ToDriverExtensions(), methodName.ToDriverExtensions()));
        }

        /// <inheritdoc/>
        public bool UninstallExtension(ExtensionType extensionType)
        {
            return ExceptionGuard.Call(() => this._adaptee.UninstallExtension(extensionType.ToDriverExtensions()));
        }

        /// <inheritdoc/>
        public void CleanupExtensionsForProduct()
        {
            ExceptionGuard.Call(() => this._adaptee.CleanupExtensionsForProduct());
        }

        /// <inheritdoc/>
        public async Task<bool> InstallExtensionAsync(ExtensionType extensionType, InstallMethodName methodName = InstallMethodName.None)
        {
            // The lambda only returns the library's task; the await happens here, on the result of
            // the guard. The service adapter instead awaits inside an async lambda.
            return await ExceptionGuard.Call(() => this._adaptee.InstallExtensionAsync(extensionType.ToDriverExtensions(), methodName.ToDriverExtensions()));
        }

        /// <inheritdoc/>
        public async Task<bool> UninstallExtensionAsync(ExtensionType extensionType)
        {
            return await ExceptionGuard.Call(() => this._adaptee.UninstallExtensionAsync(extensionType.ToDriverExtensions()));
        }

        /// <inheritdoc/>
        public async Task CleanupExtensionsForProductAsync()
        {
            await ExceptionGuard.Call(() => this._adaptee.CleanupExtensionsForProductAsync());
        }
    }
}
