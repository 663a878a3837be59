/*
 * Base view model for text handling activities, with a required string Source input and an output
 * Result of TResult. It refines the preview check: a non-empty value from Source allows the
 * preview. Otherwise, expression text on Source yields the expression message, and no expression
 * text yields the missing-parameters message.
 */
namespace UiPath.Core.Activities
{
    using System;
    using System.Activities;
    using System.Activities.DesignViewModels;
    using UiPath.Shared.Activities;
    using UiPath.Activities.System.Properties;

    internal abstract class TextHandlingActivitiesBaseViewModel<TResult> : PreviewActivityViewModel
    {
        protected TextHandlingActivitiesBaseViewModel(IDesignServices services) : base(services)
        {
        }

        public DesignInArgument<string> Source { get; set; }

        public DesignOutArgument<TResult> Result { get; set; }

        protected override void InitializeModel()
        {
            base.InitializeModel();

            Source.DisplayName = UiPath_System_Activities.TextHandlingActivities_SourceDisplayName;
            // Links this design property to the activity's Source property by name.
            Source.ActivityPropertyName = nameof(Source);
            Source.IsVisible = true;
            Source.IsPrincipal = true;
            Source.IsRequired = true;
        }

        /// <summary>
        /// Example: a non-empty value such as "abc" gives AllParametersValid. An empty value with
        /// non-empty expression text gives FoundParametersWithExpression, and empty text gives
        /// MissingRequiredParameters.
        /// </summary>
        protected override PreviewParametersValidationResult ValidatePreviewParameters()
        {
            if (!String.IsNullOrEmpty(Source.Value.GetInArgumentValue()))
            {
                return PreviewParametersValidationResult.AllParametersValid;
            }

            return String.IsNullOrEmpty(Source.Value.GetExpressionText())
                ? PreviewParametersValidationResult.MissingRequiredParameters
                : PreviewParametersValidationResult.FoundParametersWithExpression;
        }
    }
}
