namespace UiPath.DriverExtensions.Loader.Adapters
{
    /// <summary>
    /// DriverExtensions DriverExtensionsMessage adapter.
    /// </summary>
    internal class DriverExtensionsMessageAdapter : IDriverExtensionsMessage
    {
        private DriverExtensions.DriverExtensionsMessage _adaptee;

        /// <summary>
        /// Initializes a new instance of the <see cref="DriverExtensionsMessageAdapter"/> class.
        /// </summary>
        /// <param name="adaptee">IDriverExtensionsService to be adapted.</param>
        public DriverExtensionsMessageAdapter(DriverExtensions.DriverExtensionsMessage adaptee)
        {
            this._adaptee = adaptee;
        }

        /// <inheritdoc />
        public string Buttons
        {
            get { return ExceptionGuard.Call(() => this._adaptee.Buttons); }
        }

        /// <inheritdoc />
        public string Id
        {
            get { return ExceptionGuard.Call(() => this._adaptee.Id); }
        }

        /// <inheritdoc />
        public string Text
        {
            get { return ExceptionGuard.Call(() => this._adaptee.Text); }
        }

        /// <inheritdoc />
        public string Icon
        {
            get { return ExceptionGuard.Call(() => this._adaptee.Icon); }
        }
    }
}
