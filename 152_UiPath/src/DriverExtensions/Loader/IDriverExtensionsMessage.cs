/*
 * Message for ShowMessage; buttons and icon travel as strings, like id and text.
 */
namespace UiPath.DriverExtensions.Loader
{
    public interface IDriverExtensionsMessage
    {
        string Buttons { get; }
        string Id { get; }
        string Text { get; }
        string Icon { get; }
    }
}
