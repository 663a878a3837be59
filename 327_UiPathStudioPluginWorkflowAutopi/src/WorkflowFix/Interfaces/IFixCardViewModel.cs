/*
 * View model for one error's fix card: it tracks expansion and suggestion state, exposes an apply
 * command, raises events when expansion changes or a suggestion is applied, and can invalidate its
 * suggestion.
 */
using System;
using System.Windows.Input;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Interfaces
{
    internal interface IFixCardViewModel : IDisposable
    {
        event EventHandler<ExpandedStateChangedEventArgs> ExpandedStateChanged;
        event EventHandler SuggestionApplied;
        ICommand ApplySuggestionCommand { get; set; }
        ErrorSource Error { get; }
        SuggestionState SuggestionState { get; set; }
        bool IsExpanded { get; set; }
        void InvalidateSuggestion();
    }
}
