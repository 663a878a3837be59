/*
 * Exposes two settable handlers, one for when execution begins and one carrying analytics error
 * arguments on a fault.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analytics;

public interface IOmnisharpCommand
{
    EventHandler Executing { get; set; }
    EventHandler<AnalyticsErrorEventArgs> Faulted { get; set; }
}
