/*
 * Names application lifecycle and visibility events, such as startup, showing, hiding and moving
 * to or from the tray.
 */
namespace UiPath.Semantic.Activities.Enums;

#pragma warning disable CA1069
internal enum AppEvent
{
    Run,
    Exit,
    Show,
    Hide,
    Startup,
    AppStarted,
    Closed,
    OpenedFromTrayIcon,
    HiddenToTrayIcon,
    StartingInBackground
}
#pragma warning restore
