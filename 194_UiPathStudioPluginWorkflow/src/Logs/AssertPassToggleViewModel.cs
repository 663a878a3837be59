/*
 * Output-log toggle for passed assertions, matching the assert-fail toggle except for tag,
 * tooltip, brush, order and predicate. The predicate selects entries for which IsAssertPass is
 * true. The explicit interface members only forward to ToggleViewModelBase, which holds the Show
 * state, raises ShowChanged, counts entries and checks validity.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Contracts.Toggle;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.Plugin.Workflow.Logs;

internal sealed class AssertPassToggleViewModel : ToggleViewModelBase, IToggleViewModel
{
    public string Tag { get; } = "AssertPass";
    public string ToolTip { get; } = LocalizationResources.strings.OutputWindow_AssertPass_Tooltip;
    public string GeometryKey { get; } = "CheckmarkGeometry";
    public string BrushKey { get; } = "CustomGreen";
    /// <summary>
    /// Ordering value 50, compared with 60 for the assert-fail toggle.
    /// </summary>
    public int VisualOrderIndex { get; } = 50;

    /// <summary>
    /// Readable only by the base and derived classes; its setter lets callers swap the filter.
    /// </summary>
    public override Func<ILogEntryViewModel, bool> FilterPredicate { protected get; set; } =
        e => e.IsAssertPass();
    event EventHandler IToggleViewModel.ShowChanged
    {
        add
        {
            base.ShowChanged += value;
        }
        remove
        {
            base.ShowChanged -= value;
        }
    }
    bool IToggleViewModel.Show
    {
        get { return base.Show; }
        set { base.Show = value; }
    }

    int IToggleViewModel.Count
    {
        get { return base.Count; }
    }
    void IToggleViewModel.UpdateCount(IEnumerable<ILogEntryViewModel> logEntryModels)
    {
        base.UpdateCount(logEntryModels);
    }
    bool IToggleViewModel.IsValid(ILogEntryViewModel logEntryViewModel)
    {
        return base.IsValid(logEntryViewModel);
    }
}
