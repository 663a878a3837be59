using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Shared.ToolWindows;

/// <summary>
/// The project process's side of the tool windows: what the designer's tool windows ask of the
/// shell, sent on through <see cref="IToolWindowShellEndpoint"/>.
/// </summary>
public interface IToolWindowProjectEndpoint : IToolWindowProjectService
{
}

/// <summary>
/// The shell's side of the tool windows: it brings the properties panel into focus.
/// </summary>
public interface IToolWindowShellEndpoint
{
    Task FocusPropertiesWindow();
}
