using UiPath.Shared.Interfaces;

namespace UiPath.Studio.App.Wrappers
{
    public class ConsoleWrapper : IConsole
    {
    }
}
