/*
 * Presents a loader user interface to the library as its IDriverExtensionsUserInterface. Each
 * library message is wrapped in a DriverExtensionsMessageAdapter before it reaches the loader
 * side, and the loader's answer is returned unchanged.
 */
namespace UiPath.DriverExtensions.Loader.Adapters
{
    internal class DriverExtensionsUserInterfaceAdapter : DriverExtensions.IDriverExtensionsUserInterface
    {
        private IDriverExtensionsUserInterface _adaptee;

        public DriverExtensionsUserInterfaceAdapter(IDriverExtensionsUserInterface adaptee, bool enableCompletionMessages)
        {
            this._adaptee = adaptee;
            this.EnableCompletionMessages = enableCompletionMessages;
        }

        public bool EnableCompletionMessages { get; private set; }

        /// <inheritdoc/>
        public string? ShowMessage(DriverExtensions.DriverExtensionsMessage message)
        {
            return this._adaptee.ShowMessage(new DriverExtensionsMessageAdapter(message));
        }
    }
}
