using System.Activities;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.ConfigureActivity.Models;

/// <summary>
/// The outcome of configuring an activity: on success, the configured activity and whether it
/// replaces the one that was added.
/// </summary>
public class AutoConfigureActivityResult
{
    private AutoConfigureActivityResult(bool success, Activity activity, bool replacesActivity)
    {
        Success = success;
        Activity = activity;
        ReplacesActivity = replacesActivity;
    }

    public bool Success { get; }

    public Activity Activity { get; }

    public bool ReplacesActivity { get; }

    public static AutoConfigureActivityResult CreateSuccess(Activity activity, bool replacesActivity) => new(true, activity, replacesActivity);

    public static AutoConfigureActivityResult CreateFailure() => new(false, null, false);
}
