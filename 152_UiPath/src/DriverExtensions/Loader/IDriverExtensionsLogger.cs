/*
 * Receives plain log lines; CreateLogFunc forwards each string here unchanged.
 */
namespace UiPath.DriverExtensions.Loader
{
    public interface IDriverExtensionsLogger
    {
        void Log(string message);
    }
}
