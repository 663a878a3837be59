/*
 * Formats a design-time date value as text for the preview of a date-formatting activity. The
 * Format field gets an autocomplete widget, and LocalizationCode gets a dropdown of all cultures.
 * The "UpdateFormatDataSource" rule reloads the format suggestions whenever the culture changes.
 * The preview calls FormatDateAsText.FormatDate, but only after the base checks pass and a format
 * is present.
 */
using System.Activities.ViewModels.Interfaces;
using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using UiPath.Activities.System.Date;
using UiPath.Shared.Activities;
using UiPath.Core.Activities;

namespace UiPath.Activities.System.Workflow.ViewModels
{
    [ExcludeFromCodeCoverage]
    internal sealed class FormatDateAsTextViewModel : DateHandlingActivitiesBaseViewModel<string>
    {
        public DesignInArgument<string> Format { get; set; }

        public DesignProperty<CultureInfo> LocalizationCode { get; set; }

        public FormatDateAsTextViewModel(IDesignServices services) : base(services) { }

        protected override void InitializeModel()
        {
            base.InitializeModel();
            Format.Widget = new DefaultWidget
            {
                Type = "AutoCompleteForExpression"
            };

            // The culture Name serves as the id and DisplayName as the label, so the selection is
            // stored by culture name.
            LocalizationCode.DataSource = DataSourceBuilder<CultureInfo>.WithId(t => t.Name)
                                                                        .WithLabel(t => t.DisplayName)
                                                                        .WithData(CultureInfo.GetCultures(CultureTypes.AllCultures).ToList())
                                                                        .Build();
            LocalizationCode.Widget = new DefaultWidget() { Type = "Dropdown" };
        }

        protected override void ManualRegisterDependencies()
        {
            base.ManualRegisterDependencies();
            // The third argument names the rule defined in InitializeRules, and the two strings
            // must stay identical.
            RegisterDependency(nameof(LocalizationCode), nameof(LocalizationCode.Value), "UpdateFormatDataSource");
        }

        protected override void InitializeRules()
        {
            base.InitializeRules();
            Rule("UpdateFormatDataSource", () =>
            {
                // Suggestions are built for the selected culture, so the format list follows the
                // culture choice.
                Format.DataSource = DateTimeFormatDataSourceBuilder.ConfigureFormatDataSource(LocalizationCode.Value);
                ((DesignProperty)Format).Value = DesignProperty.AlwaysUpdate;
            });
        }

        protected override List<string> ProcessPreview()
        {
            // The source argument is read as a nullable DateTime, and its Value is taken directly.
            var dateArgumentValue = Source.Value.GetInArgumentValue<DateTime>().Value;
            Format.Value.TryGetInArgumentValue(out var formatValue);

            // An empty or missing format produces an empty preview list instead of calling the
            // formatter.
            if (string.IsNullOrEmpty(formatValue))
            {
                return new List<string>();
            }
            // The result is a single-item list holding the date formatted with the chosen format
            // and culture.
            return new List<string>
            {
                FormatDateAsText.FormatDate(dateArgumentValue, formatValue, LocalizationCode.Value),
            };
        }

        protected override PreviewParametersValidationResult ValidatePreviewParameters()
        {
            var validationReault = base.ValidatePreviewParameters();
            if (validationReault != PreviewParametersValidationResult.AllParametersValid)
            {
                return validationReault;
            }

            Format.Value.TryGetInArgumentValue(out var formatValue);
            // Validation uses the same null-or-empty test as ProcessPreview, so an empty format is
            // reported as missing before any preview runs.
            if (string.IsNullOrEmpty(formatValue))
            {
                return PreviewParametersValidationResult.MissingRequiredParameters;
            }
            return PreviewParametersValidationResult.AllParametersValid;
        }
    }
}
