using System;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.ViewModels;

/// <summary>
/// A row of the breakpoints panel: a breakpoint of an activity in a workflow of the project.
/// Rows are ordered, and told apart, by the workflow's path (relative to the project, whatever
/// its case) and then by the activity.
/// </summary>
public class BreakpointViewModel : NotifyPropertyChangedImpl, IComparable<BreakpointViewModel>
{
    public BreakpointViewModel(Breakpoint breakpoint, string relativeFilePath)
    {
        Breakpoint = breakpoint ?? throw new ArgumentNullException(nameof(breakpoint));
        RelativeFilePath = relativeFilePath;
    }

    public Breakpoint Breakpoint { get; }

    public string RelativeFilePath { get; }

    public string ActivityId => Breakpoint.ActivityId;

    public string ActivityName => Breakpoint.ActivityName;

    public bool IsEnabled
    {
        get => Breakpoint.IsEnabled;
        set
        {
            if (Breakpoint.IsEnabled != value)
            {
                Breakpoint.IsEnabled = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>A missing row comes first.</summary>
    public int CompareTo(BreakpointViewModel other)
    {
        if (other is null)
        {
            return 1;
        }

        var byFile = string.Compare(RelativeFilePath, other.RelativeFilePath, StringComparison.OrdinalIgnoreCase);
        return byFile != 0 ? byFile : string.CompareOrdinal(ActivityId, other.ActivityId);
    }
}
