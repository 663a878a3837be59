/*
 * Attached to a RadioButton, it moves keyboard focus to the next element whenever the button's
 * IsEnabled changes while the button is checked. The handler is attached in Initialize and
 * detached in Clear.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.Behaviors;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Behaviors;

[ExcludeFromCodeCoverage]
internal class MoveFocusOnFeedbackSelectionBehavior : BehaviorBase<RadioButton>
{
    protected override void Initialize()
    {
        base.Initialize();
        AssociatedObject.IsEnabledChanged += AssociatedObject_IsEnabledChanged;
    }

    private void AssociatedObject_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is not RadioButton rb)
            return;

        // This runs on both enabling and disabling. An unchecked button leaves focus where it is.
        if (rb.IsChecked!.Value)
            rb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
    }

    protected override void Clear()
    {
        base.Clear();
        AssociatedObject.IsEnabledChanged -= AssociatedObject_IsEnabledChanged;
    }
}
