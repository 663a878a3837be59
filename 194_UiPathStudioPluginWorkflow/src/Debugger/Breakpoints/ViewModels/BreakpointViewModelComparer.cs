/*
 * Treats two breakpoint view models as equal when CompareTo returns zero. The hash uses the
 * activity id and the relative file path.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.ViewModels;
internal sealed class BreakpointViewModelComparer : IEqualityComparer<BreakpointViewModel>
{
    /// <summary>
    /// A null x gives false, even when y is also null.
    /// </summary>
    public bool Equals(BreakpointViewModel x, BreakpointViewModel y) => x?.CompareTo(y) == 0;
    public int GetHashCode([DisallowNull] BreakpointViewModel obj) => System.HashCode.Combine(obj.ActivityId, obj.RelativeFilePath);
}
