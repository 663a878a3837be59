using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    /// <summary>
    /// The workflow designer's own commands, beside the designer view's cut, copy and paste: the
    /// behaviors that guard hidden and root sequences disable them for those items, and the
    /// designer command service runs the help command.
    /// </summary>
    public static class DesignerCommands
    {
        public static readonly RoutedCommand DisableActivityCommand = new RoutedCommand(nameof(DisableActivityCommand), typeof(DesignerCommands));
        public static readonly RoutedCommand RemoveSequenceCommand = new RoutedCommand(nameof(RemoveSequenceCommand), typeof(DesignerCommands));
        public static readonly RoutedCommand SurroundWithTryCommand = new RoutedCommand(nameof(SurroundWithTryCommand), typeof(DesignerCommands));
        public static readonly RoutedCommand RunToCommand = new RoutedCommand(nameof(RunToCommand), typeof(DesignerCommands));
        public static readonly RoutedCommand RemoveUnusedVariablesCommand = new RoutedCommand(nameof(RemoveUnusedVariablesCommand), typeof(DesignerCommands));
        public static readonly RoutedCommand ExtractAsWorkflowCommand = new RoutedCommand(nameof(ExtractAsWorkflowCommand), typeof(DesignerCommands));
        public static readonly RoutedCommand HelpCommand = new RoutedCommand(nameof(HelpCommand), typeof(DesignerCommands));
    }
}
