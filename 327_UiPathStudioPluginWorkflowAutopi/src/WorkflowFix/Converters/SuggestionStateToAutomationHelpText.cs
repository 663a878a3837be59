/*
 * Builds the accessibility help text for a fix suggestion from two bound values, the suggestion
 * text and its feedback state. The feedback state picks an announcer prefix from the localized
 * resources, which is joined to the text with a single space.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Converters
{
    using UiPath.Studio.Plugin.Workflow.Autopilot.LocalizationResources;
    internal class SuggestionStateToAutomationHelpText : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            FeedbackState feedbackState;
            // Any binding other than exactly two values with a FeedbackState second yields an
            // empty string, and the text is read only after this check passes.
            if (values != null && values.Count() == 2 && values[1] is FeedbackState state)
            {
                feedbackState = state;
            }
            else
            {
                return string.Empty;
            }

            var text = values[0] as string;

            if (string.IsNullOrEmpty(text))
            {
                // A null or empty text gives the not-loaded message, whatever the feedback state.
                return Resources.WorkflowFix_SuggestionNotLoaded;
            }

            var result = Resources.WorkflowFix_SuggestionAnnouncer;
            // Liked and Disliked override the default announcer and any other state keeps it; for
            // example, Liked with text "X" gives the liked announcer, a space, then "X".
            if (feedbackState == FeedbackState.Liked)
            {
                result = Resources.WorkflowFix_LikedSuggestionAnnouncer;
            }
            if (feedbackState == FeedbackState.Disliked)
            {
                result = Resources.WorkflowFix_DislikedSuggestionAnnouncer;
            }

            return result + " " + text;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
