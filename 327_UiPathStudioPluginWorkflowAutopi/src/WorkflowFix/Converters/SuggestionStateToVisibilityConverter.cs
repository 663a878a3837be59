/*
 * Defines three visibility converters for suggestion states. Each passes a single SuggestionState
 * and a Visibility value to the shared converter base.
 */
using System.Windows;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Converters
{
    internal class SuggestionStateToApplyButtonVisibility : SuggestionStateToVisibilityConverterBase
    {
        /// <summary>
        /// The apply button passes Hidden, which in WPF keeps its layout space, while the applied
        /// and failed converters pass Collapsed.
        /// </summary>
        public SuggestionStateToApplyButtonVisibility()
            : base([SuggestionState.Loaded],
                  Visibility.Hidden)
        {
        }
    }

    internal class SuggestionStateToAppliedVisibility : SuggestionStateToVisibilityConverterBase
    {
        public SuggestionStateToAppliedVisibility()
            : base([SuggestionState.Applied],
                  Visibility.Collapsed)
        {
        }
    }

    internal class SuggestionStateToFailedToApplyVisibility : SuggestionStateToVisibilityConverterBase
    {
        public SuggestionStateToFailedToApplyVisibility()
            : base([SuggestionState.FailedToApply],
                  Visibility.Collapsed)
        {
        }
    }
}
