/*
 * Names system window button actions and roles; one role covers both maximize and restore.
 */
namespace UiPath.ChildSession.Client.UI;

internal enum SystemWindowButtonAction
{
    Minimize,
    Maximize,
    Restore,
    Close
}

internal enum SystemWindowButtonRole
{
    Minimize,
    MaximizeOrRestore,
    Close
}
