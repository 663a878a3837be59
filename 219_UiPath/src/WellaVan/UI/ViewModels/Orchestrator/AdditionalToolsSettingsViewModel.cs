/*
 * Groups two child settings view models, Insights and Test Automation, under one parent and folds
 * their validation results into its own. Both children are built in the constructor from the same
 * interaction service and listed in ChildViewModels. Install validation and upgrade validation run
 * the same pass over that list. Each invalid child adds one combined message to this model's
 * errors, and every child's warnings are copied across.
 */
using System.Collections.Generic;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Interfaces;

namespace WellaVan.UI.ViewModels.Orchestrator
{
    public class AdditionalToolsSettingsViewModel : BindableBaseValidation
    {
        /// <summary>
        /// This is a public, writable field, not a property, so replacing it changes which view
        /// models get validated without raising any notification; setting it to null turns
        /// validation into a no-op.
        /// </summary>
        public IEnumerable<BindableBaseValidation> ChildViewModels;

        private InsightsSettingsViewModel _insightsSettings;
        private TestAutomationSettingsViewModel _testAutomationSettings;

        public AdditionalToolsSettingsViewModel(IInteractionService interactionService) : base(interactionService)
        {
            InsightsSettings = new InsightsSettingsViewModel(interactionService);
            TestAutomationSettings = new TestAutomationSettingsViewModel(interactionService);

            ChildViewModels = new BindableBaseValidation[] { InsightsSettings, TestAutomationSettings };
        }
        public TestAutomationSettingsViewModel TestAutomationSettings
        {
            get => this._testAutomationSettings;
            set => this.SetProperty(ref this._testAutomationSettings, value);
        }

        public InsightsSettingsViewModel InsightsSettings
        {
            get => this._insightsSettings;
            set => this.SetProperty(ref this._insightsSettings, value);
        }

        protected override void PerformCustomValidation()
        {
            ValidateChildViewModels();
        }

        protected override void PerformCustomUpgradeValidation()
        {
            ValidateChildViewModels();
        }

        private void ValidateChildViewModels()
        {
            if (ChildViewModels == null) return;

            foreach(var viewModel in ChildViewModels)
            {
                // The same fixed IsValid arguments are used for install and upgrade checks. A
                // failing child adds only its single display message, not its individual errors.
                // Warnings are copied whether or not the child passed.
                if (!viewModel.IsValid(true, false, false))
                    ValidationErrors.Add(viewModel.ValidationErrorsDisplayMessage);

                ValidationWarnings.AddRange(viewModel.ValidationWarnings);
            }
        }
    }
}
