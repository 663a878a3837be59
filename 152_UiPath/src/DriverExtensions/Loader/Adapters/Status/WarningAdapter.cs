/*
 * Forwards a warning's title and text from the loaded assembly; each read is guarded, so a missing
 * member yields an empty string.
 */
namespace UiPath.DriverExtensions.Loader.Adapters.Status
{
    internal class WarningAdapter : IWarning {

        private Warning _adaptee;

        // Constructor
        public WarningAdapter(Warning adaptee)
        {
            _adaptee = adaptee;
        }
        public string Title
        {
            get { return ExceptionGuard.Call(() => _adaptee.Title); }
        }
        public string Text
        {
            get { return ExceptionGuard.Call(() => _adaptee.Text); }
        }
    }
}
