/*
 * Event data that carries a project directory, a document key and a read-only map from string keys
 * to breakpoint sequences.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models;

internal sealed class ProjectBreakpointsChangedEventArgs : EventArgs
{
    public string ProjectDirectory { get; set; }
    public string DocumentKey { get; set; }
    public ReadOnlyDictionary<string, IEnumerable<Breakpoint>> BreakpointsDictionary { get; set; }
}
