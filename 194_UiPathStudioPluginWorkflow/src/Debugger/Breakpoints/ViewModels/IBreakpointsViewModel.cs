using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.ViewModels;

/// <summary>
/// The breakpoints panel's view model: the commands that its rows run.
/// </summary>
public interface IBreakpointsViewModel
{
    /// <summary>Writes a row's enabled state to its breakpoint; the row is the parameter.</summary>
    ICommand UpdateBreakpointStateCommand { get; }

    /// <summary>Opens the settings of a row's breakpoint; the row is the parameter.</summary>
    ICommand EditBreakpointSettingsCommand { get; }
}
