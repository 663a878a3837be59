/*
 * Base for activity view models that show a read-only, multiline text preview computed from the
 * activity's parameters. InitializeRules registers RefreshPreview as a rule, and RefreshPreview
 * asks the subclass first to validate its parameters, then to produce result lines. The override
 * points are ValidatePreviewParameters and ProcessPreview: by default the first accepts everything
 * and the second returns no lines. The preview shows a fixed message for expression parameters,
 * missing parameters or empty results, and otherwise up to nine lines.
 */
using System;
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Core.Activities
{
    using System.Activities.DesignViewModels;
    using System.Collections.Generic;
    using System;
    using System.Linq;
    using UiPath.Activities.System.Properties;
    using System.Activities.ViewModels;
    using System.Activities.ViewModels.Interfaces;

    public abstract class PreviewActivityViewModel : DesignPropertiesViewModel
    {
        /// <summary>
        /// Only the two failure values stop the preview; AllParametersValid lets ProcessPreview
        /// run.
        /// </summary>
        protected enum PreviewParametersValidationResult
        {
            AllParametersValid,
            FoundParametersWithExpression,
            MissingRequiredParameters
        }

        protected PreviewActivityViewModel(IDesignServices services) : base(services)
        {
        }

        [NotMappedProperty]
        public DesignProperty<string> Preview { get; set; }

        protected override void InitializeModel()
        {
            base.InitializeModel();

            Preview.DisplayName = UiPath_System_Activities.Activity_Preview_DisplayName;
            Preview.IsVisible = true;
            Preview.IsPrincipal = true;
            Preview.IsReadOnly = true;
            Preview.Widget = new DefaultWidget { Type = ViewModelWidgetType.Text, Metadata = new Dictionary<string, string> { { "multiline", "true" } } };
            // 10000 places the preview after properties with smaller order indices.
            Preview.OrderIndex = 10000;
        }

        protected override void InitializeRules()
        {
            base.InitializeRules();

            // The rule is registered under the method's own name; ForceRefreshPreview lets
            // subclasses run the same logic directly.
            Rule(nameof(RefreshPreview), RefreshPreview);
        }

        protected virtual PreviewParametersValidationResult ValidatePreviewParameters()
        {
            return PreviewParametersValidationResult.AllParametersValid;
        }

        protected virtual List<string> ProcessPreview()
        {
            return new List<string>();
        }

        protected virtual void ForceRefreshPreview()
        {
            this.RefreshPreview();
        }

        private void RefreshPreview()
        {
            var validationResult = this.ValidatePreviewParameters();

            switch (validationResult)
            {
                case PreviewParametersValidationResult.FoundParametersWithExpression:
                    this.Preview.Value = UiPath_System_Activities.TextHandlingActivities_PreviewNotAvailableForExpressions;
                    return;
                case PreviewParametersValidationResult.MissingRequiredParameters:
                    this.Preview.Value = UiPath_System_Activities.TextHandlingActivities_PreviewNotAvailableNoResults;
                    return;
            }

            // A null result from an override counts as no results.
            var results = this.ProcessPreview() ?? new List<string>();

            if (results.Count == 0)
            {
                this.Preview.Value = UiPath_System_Activities.TextHandlingActivities_PreviewNotAvailableNoResults;
            }
            else
            {
                // Joins at most the first nine results with newlines; 12 results show items 0 to
                // 8, and 3 results show all three.
                this.Preview.Value = String.Join(Environment.NewLine, results.ToArray(), 0, Math.Min(results.Count, 9));
            }
        }
    }
}
