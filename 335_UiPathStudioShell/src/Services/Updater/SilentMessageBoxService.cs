using UiPath.Studio.App.Desktop.Console;

namespace UiPath.Studio.Shell.Services
{
    /// <summary>Message boxes while the installer's hooks run: none opens (see <see cref="NoOpConsoleMessageBoxService"/>).</summary>
    public sealed class SilentMessageBoxService : NoOpConsoleMessageBoxService
    {
    }
}
