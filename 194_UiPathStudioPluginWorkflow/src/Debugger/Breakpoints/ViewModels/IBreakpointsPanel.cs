using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.ViewModels;

/// <summary>
/// The breakpoints panel as its view model drives it: the rows selected, and the keyboard focus
/// kept across a refresh of the list.
/// </summary>
public interface IBreakpointsPanel
{
    void SelectItems(IEnumerable<BreakpointViewModel> selection);

    IReadOnlyCollection<BreakpointViewModel> GetSelectedItems();

    /// <summary>Remembers whether the panel, and its list, had the keyboard focus.</summary>
    void SaveFocus();

    /// <summary>Gives the focus back as <see cref="SaveFocus"/> found it.</summary>
    void RestoreFocus();
}
