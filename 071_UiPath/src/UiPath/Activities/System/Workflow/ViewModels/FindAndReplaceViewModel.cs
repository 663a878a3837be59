/*
 * Previews a find-and-replace activity at design time by running the shared
 * FindAndReplace.ReplaceText helper on the source text. Validation first defers to the base
 * checks. It then requires a value to find and blocks the preview when either the search or the
 * replacement text comes from an expression instead of a literal.
 */
using System.Activities.ViewModels.Interfaces;
using UiPath.Shared.Activities;
using System.Activities.DesignViewModels;
using UiPath.Core.Activities;
using UiPath.Activities.System.Text;
using System.Collections.Generic;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal sealed class FindAndReplaceViewModel : TextHandlingActivitiesBaseViewModel<string>
    {
        public DesignInArgument<string> ValueToFind { get; set; }

        public DesignInArgument<string> ReplaceWith { get; set; }

        public DesignProperty<bool> MatchCase { get; set; }

        public FindAndReplaceViewModel(IDesignServices services) : base(services) { }

        protected override PreviewParametersValidationResult ValidatePreviewParameters()
        {
            var validationReault = base.ValidatePreviewParameters();
            if (validationReault != PreviewParametersValidationResult.AllParametersValid)
            {
                return validationReault;
            }

            var valueToFindValue = ValueToFind.Value.GetInArgumentValue();
            var valueToFindVB = ValueToFind.Value.GetExpressionText();
            // The check is for null, not emptiness, so an empty literal search string passes and
            // reaches ReplaceText.
            if (valueToFindValue == null && !string.IsNullOrEmpty(valueToFindVB))
            {
                return PreviewParametersValidationResult.FoundParametersWithExpression;
            }
            else if (valueToFindValue == null)
            {
                // With neither a literal nor an expression, there is no value to find and the
                // preview is reported as missing a parameter.
                return PreviewParametersValidationResult.MissingRequiredParameters;
            }

            var replaceWithIfoundValue = ReplaceWith.Value.GetInArgumentValue();
            var replaceWithIfoundVB = ReplaceWith.Value.GetExpressionText();
            // ReplaceWith is optional: a null value with no expression passes validation, and null
            // is then handed to ReplaceText.
            if (replaceWithIfoundValue == null && !string.IsNullOrEmpty(replaceWithIfoundVB))
            {
                return PreviewParametersValidationResult.FoundParametersWithExpression;
            }

            return PreviewParametersValidationResult.AllParametersValid;
        }

        protected override List<string> ProcessPreview()
        {
            var sourceText = Source.Value.GetInArgumentValue();
            var valueToFindArgumentValue = ValueToFind.Value.GetInArgumentValue();
            var replaceWithArgumentValue = ReplaceWith.Value.GetInArgumentValue();
            var matchCaseArgumentValue = MatchCase.Value;
            
            // The replaced text comes back as a one-element list, which is the shape the base
            // preview expects.
            return new List<string>{ Activities.System.Text.FindAndReplace.ReplaceText(sourceText,
                                                                                   valueToFindArgumentValue,
                                                                                   replaceWithArgumentValue,
                                                                                   matchCaseArgumentValue)};
        }
    }
}
