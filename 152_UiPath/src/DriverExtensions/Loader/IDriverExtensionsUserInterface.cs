/*
 * Displays a message; the returned string becomes ShowMessageFunc's result.
 */
namespace UiPath.DriverExtensions.Loader
{
    public interface IDriverExtensionsUserInterface
    {
        string ShowMessage(IDriverExtensionsMessage message);
    }
}
