/*
 * Builds the design-time panel for a date-extraction activity and previews the first date it finds
 * in the source text. The Format field gets an autocomplete widget, and LocalizationCode gets a
 * dropdown that lists every culture the runtime knows. When the chosen culture changes, the
 * "UpdateFormatDataSource" rule rebuilds the list of suggested formats. The preview runs only once
 * both the base checks and a non-blank format pass.
 */
using System.Activities.ViewModels.Interfaces;
using System.Activities.Statements;
using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using UiPath.Shared.Activities;
using UiPath.Core.Activities;
using System.Activities.DesignViewModels;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using UiPath.Activities.System.Text;
using UiPath.Activities.System.Properties;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    [ExcludeFromCodeCoverage]
    internal sealed class ExtractDateTimeViewModel : TextHandlingActivitiesBaseViewModel<DateTime>
    {
        public DesignInArgument<string> Format { get; set; }

        public DesignProperty<CultureInfo> LocalizationCode { get; set; }

        public DesignOutArgument<IEnumerable<DateTime>> Results { get; set; }

        public ExtractDateTimeViewModel(IDesignServices services) : base(services) { }

        protected override void InitializeModel()
        {
            base.InitializeModel();
            Format.Widget = new DefaultWidget
            {
                Type = "AutoCompleteForExpression"
            };

            // Each culture's Name is used as its id and its DisplayName as its label, so the
            // stored selection is the culture name.
            LocalizationCode.DataSource = DataSourceBuilder<CultureInfo>.WithId(t => t.Name)
                                                                        .WithLabel(t => t.DisplayName)
                                                                        .WithData(CultureInfo.GetCultures(CultureTypes.AllCultures).ToList())
                                                                        .Build();
            LocalizationCode.Widget = new DefaultWidget() { Type = "Dropdown" };
        }

        protected override void ManualRegisterDependencies()
        {
            base.ManualRegisterDependencies();
            // The rule name here must match the string given to Rule in InitializeRules, or
            // changing the culture never refreshes the format suggestions.
            RegisterDependency(nameof(LocalizationCode), nameof(LocalizationCode.Value), "UpdateFormatDataSource");
        }

        protected override void InitializeRules()
        {
            base.InitializeRules();
            Rule("UpdateFormatDataSource", () =>
            {
                // The suggested format list is rebuilt from the selected culture, so the
                // autocomplete follows the chosen culture.
                Format.DataSource = DateTimeFormatDataSourceBuilder.ConfigureFormatDataSource(LocalizationCode.Value);
                ((DesignProperty)Format).Value = DesignProperty.AlwaysUpdate;
            });
        }

        protected override List<string> ProcessPreview()
        {
            var dateArgumentValue = Source.Value.GetInArgumentValue();
            Format.Value.TryGetInArgumentValue(out var formatValue);

            // With no format there is nothing to parse against, so the preview is an empty list
            // rather than an error.
            if (string.IsNullOrEmpty(formatValue))
            {
                return new List<string>();
            }

            var extractedDates = Activities.System.Text.ExtractDateTime.ExtractDates(dateArgumentValue, formatValue, LocalizationCode.Value);
            // Only the first extracted date is shown. The "R" standard pattern renders it as RFC
            // 1123 text, whose layout does not depend on the culture passed alongside.
            return extractedDates.Take(1).Select(x => x.ToString("R", LocalizationCode.Value)).ToList();
        }

        protected override PreviewParametersValidationResult ValidatePreviewParameters()
        {
            var validationReault = base.ValidatePreviewParameters();
            if (validationReault != PreviewParametersValidationResult.AllParametersValid)
            {
                return validationReault;
            }

            Format.Value.TryGetInArgumentValue(out var formatValue);
            // A format made only of whitespace counts as missing here, although ProcessPreview
            // checks only for null or empty.
            if (string.IsNullOrWhiteSpace(formatValue))
            {
                return PreviewParametersValidationResult.MissingRequiredParameters;
            }
            return PreviewParametersValidationResult.AllParametersValid;
        }
    }
}
