/*
 * Tracks which workflow designers are busy and which have busy activities, and folds both sets
 * into one ProjectBusyState that it pushes to the project wrapper after each change. A
 * designer-level busy sets IsBusy, and IsBusy stays on until every busy designer has been removed.
 * An activity-level busy keeps the current IsBusy and only changes the message. The message is
 * visible while either set is non-empty. Every public entry point takes the same lock, so each set
 * change and the rebuilt state are applied together.
 */
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Services;

public class DesignerBusyServiceManager : IDesignerBusyServiceManager
{
    private readonly IProjectWrapper _projectWrapper;

    /// <summary>
    /// These are HashSets, so marking the same designer busy twice counts once and a single remove
    /// clears it; removing an untracked designer while the set is empty still pushes a recomputed
    /// state.
    /// </summary>
    private readonly HashSet<IWorkflowDesigner> _busyDesigners = new ();
    private readonly HashSet<IWorkflowDesigner> _designersWithBusyActivities = new ();
    private const string _defaultBusyMessage = "Reconfiguring activity..";

    private ProjectBusyState _projectBusyState;
    private object _lock = new object();

    public DesignerBusyServiceManager(IProjectWrapper projectWrapper)
    {
        _projectWrapper = projectWrapper;
        // Starts idle: not busy, message hidden and no message text.
        _projectBusyState = new ProjectBusyState(false, false, null);
    }

    public void UpdateBusyMessage(string message)
    {
        lock (_lock)
        {
            // Replaces only the text and keeps IsBusy. Visibility is recomputed from the two sets,
            // so a message set while nothing is tracked stays hidden.
            _projectBusyState = new ProjectBusyState(_projectBusyState.IsBusy, GetIsBusyMessageVisible(), message);
            _projectWrapper.UpdateBusyState(_projectBusyState);
        }
    }

    public void UpdateActivitiesBusyState(IWorkflowDesigner designer, bool isBusy)
    {
        lock (_lock)
        {
            if (isBusy)
            {
                AddActivitiesBusyState(designer);
            }
            else
            {
                RemoveActivitiesBusyState(designer);
            }
        }
    }

    public void UpdateDesignerBusyState(IWorkflowDesigner designer, bool isBusy)
    {
        lock (_lock)
        {
            if (isBusy)
            {
                AddDesignerBusyState(designer);
            }
            else
            {
                RemoveDesignerBusyState(designer);
            }
        }
    }

    private void AddDesignerBusyState(IWorkflowDesigner designer)
    {
        _busyDesigners.Add(designer);
        _projectBusyState = new ProjectBusyState(true, GetIsBusyMessageVisible(), _defaultBusyMessage);
        _projectWrapper.UpdateBusyState(_projectBusyState);
    }

    private void RemoveDesignerBusyState(IWorkflowDesigner designer)
    {
        _busyDesigners.Remove(designer);
        if (_busyDesigners.Count == 0) // We should only stop the blocking busy if all designers are non-busy.
        {
            // A designer that still has busy activities keeps the message visible, because
            // visibility and text are recomputed here rather than cleared.
            _projectBusyState = new ProjectBusyState(false, GetIsBusyMessageVisible(), GetBusyServiceMessage());
            _projectWrapper.UpdateBusyState(_projectBusyState);
        }
    }

    private void AddActivitiesBusyState(IWorkflowDesigner designer)
    {
        _designersWithBusyActivities.Add(designer);
        _projectBusyState = new ProjectBusyState(_projectBusyState.IsBusy, GetIsBusyMessageVisible(), _defaultBusyMessage);
        _projectWrapper.UpdateBusyState(_projectBusyState);
    }

    private void RemoveActivitiesBusyState(IWorkflowDesigner designer)
    {
        _designersWithBusyActivities.Remove(designer);
        if (_designersWithBusyActivities.Count == 0) // Only reset message if all designers have non-busy activities.
        {
            // IsBusy is left unchanged, so a designer-level busy that is still active survives the
            // last busy activity finishing.
            _projectBusyState = new ProjectBusyState(_projectBusyState.IsBusy, GetIsBusyMessageVisible(), GetBusyServiceMessage());
            _projectWrapper.UpdateBusyState(_projectBusyState);
        }
    }

    /// <summary>
    /// Example: after the last activity finishes, one busy designer remains, so the message is
    /// still visible and the current text, such as the default reconfiguring message, is kept. With
    /// both sets empty the result is an empty string.
    /// </summary>
    private string GetBusyServiceMessage()
    {
        var message = _projectBusyState.BusyMessage;
        if (!GetIsBusyMessageVisible()) // Reset message only if we don't need it.
        {
            message = string.Empty;
        }

        return message;
    }

    private bool GetIsBusyMessageVisible() => _designersWithBusyActivities.Count != 0 || _busyDesigners.Count != 0;
}
