/*
 * Holds the view state key named for autopilot hints.
 */
namespace System.Activities.ViewModels.Interfaces;

public static class AutopilotConstants
{
    public const string HintsViewStateKey = "AutopilotHints";
}
