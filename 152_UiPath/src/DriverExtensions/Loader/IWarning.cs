/*
 * Title and text of a warning listed by IExtensionStatus.Warnings.
 */
namespace UiPath.DriverExtensions.Loader
{
    public interface IWarning
    {
        string Title { get; }
        string Text { get; }
    }
}
