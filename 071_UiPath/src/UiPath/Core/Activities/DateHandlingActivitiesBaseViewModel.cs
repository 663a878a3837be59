/*
 * Abstract base for date view models that take a required, principal DateTime Source and produce a
 * Result of type TResult. It also decides whether a preview can be computed from Source.
 */
using System;
using System.Activities.DesignViewModels;
using UiPath.Core.Activities;
using UiPath.Activities.System.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Core.Activities
{
    internal abstract class DateHandlingActivitiesBaseViewModel<TResult> : PreviewActivityViewModel
    {
        protected DateHandlingActivitiesBaseViewModel(IDesignServices services) : base(services)
        {
        }

        #region Properties

        public DesignInArgument<DateTime> Source { get; set; }

        public DesignOutArgument<TResult> Result { get; set; }

        #endregion

        #region Helper Methods

        protected override void InitializeModel()
        {
            base.InitializeModel();

            Source.DisplayName = UiPath_System_Activities.DateTime_SourceDisplayName;
            Source.IsVisible = true;
            Source.IsPrincipal = true;
            Source.IsRequired = true;
        }

        protected override PreviewParametersValidationResult ValidatePreviewParameters()
        {
            var result = PreviewParametersValidationResult.AllParametersValid;
            // A null literal and default(DateTime) are both treated as having no usable value.
            if (object.Equals(Source.Value!.GetInArgumentValue(), null) || Source.Value.GetInArgumentValue() == default(DateTime))
            {
                // If there is no usable literal, an empty expression text means the required input
                // is missing. Otherwise Source holds an expression that cannot be evaluated for
                // the preview.
                if (string.IsNullOrEmpty(Source.Value.GetExpressionText()))
                    result = PreviewParametersValidationResult.MissingRequiredParameters;
                else
                    result = PreviewParametersValidationResult.FoundParametersWithExpression;
            }

            return result;
        }

        #endregion
    }
}
