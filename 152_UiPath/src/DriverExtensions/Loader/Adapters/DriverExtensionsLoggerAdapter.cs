namespace UiPath.DriverExtensions.Loader.Adapters
{
    /// <summary>
    /// Lets the host's loader-side logger receive log calls from DriverExtensions by forwarding
    /// each message unchanged.
    /// </summary>
    internal class DriverExtensionsLoggerAdapter : DriverExtensions.IDriverExtensionsLogger
    {
        private IDriverExtensionsLogger _adaptee;

        /// <summary>
        /// Initializes a new instance of the <see cref="DriverExtensionsLoggerAdapter"/> class.
        /// DriverExtensions IDriverExtensionsLogger adapter.
        /// </summary>
        /// <param name="adaptee">Service to be adapted.</param>
        public DriverExtensionsLoggerAdapter(IDriverExtensionsLogger adaptee)
        {
            this._adaptee = adaptee;
        }

        /// <inheritdoc/>
        public void Log(string message)
        {
            this._adaptee.Log(message);
        }
    }
}
