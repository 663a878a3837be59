/*
 * Gives an inert code-fix card used when the feature is off or the profile is a console one.
 * Getters return null, false or NotLoaded, setters discard values, the events are never raised
 * (hence the CS0067 suppression), and Dispose and InvalidateSuggestion do nothing.
 */
using System.Windows.Input;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.Services;

internal class CodeFixCardViewModelNoOp : ICodeFixCardViewModel
{
    public ICommand ApplySuggestionCommand { get => null; set { } }

    public ErrorSource Error => null;
    
    public SuggestionState SuggestionState { get => SuggestionState.NotLoaded; set { } }

    public bool IsExpanded { get => false; set { } }

    #pragma warning disable CS0067
    public event EventHandler<ExpandedStateChangedEventArgs> ExpandedStateChanged;

    public event EventHandler SuggestionApplied;
    #pragma warning restore CS0067

    public void Dispose() { }

    public void InvalidateSuggestion() { }
}
