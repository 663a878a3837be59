/*
 * Drives the design-time panel for a text-extraction activity that has four modes: text between
 * two strings, email addresses, URLs, and the "RegularExpression" option. The
 * "AdjustVisibilityAndText" rule reruns each time ExtractOptions changes. It shows only the fields
 * the chosen mode uses and relabels the single-result and all-results outputs. The preview
 * validates the start and end markers and then sends the source text to the shared ExtractText
 * helper that matches the mode.
 */
using System.Activities.ViewModels.Interfaces;
using UiPath.Shared.Activities;
using System.Activities.DesignViewModels;
using UiPath.Activities.System.Properties;
using System.Activities;
using UiPath.Core.Activities;
using UiPath.Activities.System.Text;
using System;
using System.Collections.Generic;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    internal sealed class ExtractTextViewModel : TextHandlingActivitiesBaseViewModel<string>
    {
        public DesignProperty<TextExtractOptions> ExtractOptions { get; set; }

        public DesignInArgument<string> StartingText { get; set; }

        public DesignInArgument<string> EndingText { get; set; }

        public DesignProperty<bool> IgnoreDuplicates { get; set; }

        public DesignProperty<bool> MatchCase { get; set; }

        public DesignProperty<bool> ExtractBaseURLOnly { get; set; }

        public DesignOutArgument<IEnumerable<string>> Results { get; set; }

        public ExtractTextViewModel(IDesignServices services) : base(services) { }

        protected override void InitializeRules()
        {
            base.InitializeRules();

            // This rule is triggered by the dependency registered in ManualRegisterDependencies.
            // It must cover every option, because fields it leaves alone keep whatever visibility
            // and labels they had before.
            Rule("AdjustVisibilityAndText", () =>
            {
                // Example for URLs: ExtractBaseURLOnly, IgnoreDuplicates and Results are shown,
                // while StartingText, EndingText and MatchCase are hidden. For BetweenStrings,
                // everything except ExtractBaseURLOnly is shown.
                StartingText.IsVisible = ExtractOptions.Value == TextExtractOptions.BetweenStrings;
                EndingText.IsVisible = ExtractOptions.Value == TextExtractOptions.BetweenStrings;
                IgnoreDuplicates.IsVisible = ExtractOptions.Value != TextExtractOptions.RegularExpression;
                MatchCase.IsVisible = ExtractOptions.Value == TextExtractOptions.BetweenStrings;
                ExtractBaseURLOnly.IsVisible = ExtractOptions.Value == TextExtractOptions.URLs;
                Results.IsVisible = ExtractOptions.Value != TextExtractOptions.RegularExpression;

                switch (ExtractOptions.Value)
                {
                    case TextExtractOptions.BetweenStrings:
                        Result.DisplayName = UiPath_System_Activities.ExtractText_BetweenStrings_FirstMatchDisplayName;
                        Result.Tooltip = UiPath_System_Activities.ExtractText_BetweenStrings_FirstMatchTooltip;
                        Results.DisplayName = UiPath_System_Activities.ExtractText_BetweenStrings_ResultsDisplayName;
                        Results.Tooltip = UiPath_System_Activities.ExtractText_BetweenStrings_ResultsTooltip;
                        break;
                    case TextExtractOptions.Email:
                        Result.DisplayName = UiPath_System_Activities.ExtractText_Email_FirstMatchDisplayName;
                        Result.Tooltip = UiPath_System_Activities.ExtractText_Email_FirstMatchTooltip;
                        Results.DisplayName = UiPath_System_Activities.ExtractText_Email_ResultsDisplayName;
                        Results.Tooltip = UiPath_System_Activities.ExtractText_Email_ResultsTooltip;
                        break;
                    case TextExtractOptions.URLs:
                        Result.DisplayName = UiPath_System_Activities.ExtractText_URLs_FirstMatchDisplayName;
                        Result.Tooltip = UiPath_System_Activities.ExtractText_URLs_FirstMatchTooltip;
                        Results.DisplayName = UiPath_System_Activities.ExtractText_URLs_ResultsDisplayName;
                        Results.Tooltip = UiPath_System_Activities.ExtractText_URLs_ResultsTooltip;
                        break;
                    // Results is hidden for this option, so only the single Result output is
                    // relabelled, using the FromHTML resource strings.
                    case TextExtractOptions.RegularExpression:
                        Result.DisplayName = UiPath_System_Activities.ExtractText_FromHTML_ResultDisplayName;
                        Result.Tooltip = UiPath_System_Activities.ExtractText_FromHTML_ResultTooltip;
                        break;
                }
            });
        }

        protected override void ManualRegisterDependencies()
        {     
            // Only this dependency is registered here, and base.ManualRegisterDependencies is not
            // called.
            RegisterDependency(ExtractOptions, nameof(ExtractOptions.Value), "AdjustVisibilityAndText");
        }

        protected override PreviewParametersValidationResult ValidatePreviewParameters()
        {
            var validationReault = base.ValidatePreviewParameters();
            if (validationReault != PreviewParametersValidationResult.AllParametersValid)
            {
                return validationReault;
            }

            // The literal value and the expression text are both read. An empty literal paired
            // with non-empty expression text means the marker comes from an expression, and the
            // preview reports FoundParametersWithExpression rather than running on an empty
            // marker.
            var startingTextValue = StartingText.Value.GetInArgumentValue();
            var startingTextVB = StartingText.Value.GetExpressionText();
            // The start and end checks run for every extract option, including modes that hide
            // these fields.
            if (string.IsNullOrEmpty(startingTextValue) && !string.IsNullOrEmpty(startingTextVB))
            {
                return PreviewParametersValidationResult.FoundParametersWithExpression;
            }

            var endingTextValue = EndingText.Value.GetInArgumentValue();
            var endingTextVB = EndingText.Value.GetExpressionText();
            if (string.IsNullOrEmpty(endingTextValue) && !string.IsNullOrEmpty(endingTextVB))
            {
                return PreviewParametersValidationResult.FoundParametersWithExpression;
            }

            return PreviewParametersValidationResult.AllParametersValid;
        }

        protected override List<string> ProcessPreview()
        {
            var sourceText = Source.Value.GetInArgumentValue();
            List<string> result;

            switch (ExtractOptions.Value)
            {
                case TextExtractOptions.BetweenStrings:
                    result = PreviewExtractTextOccurences(sourceText);
                    break;

                case TextExtractOptions.RegularExpression:
                    // The "RegularExpression" option calls ExtractTextFromHTML and wraps its
                    // single string result in a one-item list.
                    result = new List<string> {Activities.System.Text.ExtractText.ExtractTextFromHTML(sourceText)};
                    break;

                case TextExtractOptions.URLs:
                    // The URL and email helpers both take IgnoreDuplicates, which matches the
                    // visibility rule that shows that box for every option except
                    // RegularExpression.
                    result = Activities.System.Text.ExtractText.ExtractUrls(sourceText, ExtractBaseURLOnly.Value, IgnoreDuplicates.Value);
                    break;

                case TextExtractOptions.Email:
                    result = Activities.System.Text.ExtractText.ExtractEmails(sourceText, IgnoreDuplicates.Value);
                    break;

                default:
                    // Any enum value without a case here throws NotImplementedException, so a new
                    // option needs a case in this switch and in the visibility rule.
                    throw new NotImplementedException();
            }
            return result;
        }

        private List<string> PreviewExtractTextOccurences(string input)
        {
            var startingText = StartingText.Value.GetInArgumentValue();
            var endingText = EndingText.Value.GetInArgumentValue();

            // Both markers are read as literal values, and the IgnoreDuplicates and MatchCase
            // flags are passed on to the runtime helper.
            return Activities.System.Text.ExtractText.ExtractTextOccurrences(input, startingText, endingText, IgnoreDuplicates.Value, MatchCase.Value);
        }
    }
}
