/*
 * Output-log toggle for failed assertions. Its predicate keeps entries for which IsAssertFail is
 * true, and the base class handles showing, counting and validity checks. Each explicit
 * IToggleViewModel member forwards to the matching base member, so callers using the interface get
 * the base behaviour.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Contracts.Toggle;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.Plugin.Workflow.Logs;

internal sealed class AssertFailToggleViewModel : ToggleViewModelBase, IToggleViewModel
{
    public string Tag { get; } = "AssertFail";
    public string ToolTip { get; } = LocalizationResources.strings.OutputWindow_AssertFail_Tooltip;
    public string GeometryKey { get; } = "CheckmarkGeometry";
    public string BrushKey { get; } = "CustomRed";
    /// <summary>
    /// Ordering value 60, compared with 50 for the assert-pass toggle.
    /// </summary>
    public int VisualOrderIndex { get; } = 60;

    /// <summary>
    /// Only the base and derived classes can read the predicate, but any caller can replace it.
    /// </summary>
    public override Func<ILogEntryViewModel, bool> FilterPredicate { protected get; set; } =
        e => e.IsAssertFail();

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
