using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>
    /// Runs and checks the plug-in's parameterless commands (menu items, the remote session
    /// configuration, resource picks) without a command parameter.
    /// </summary>
    public static class CommandExtensions
    {
        public static bool CanExecute(this ICommand command) => command.CanExecute(null);

        public static void Execute(this ICommand command) => command.Execute(null);
    }
}
