/*
 * Holds the column header state for one classifier in the classification mapping grid: the
 * classifier it belongs to, an editable minimum-confidence value that is validated each time it is
 * assigned, and a command that reports the classifier id through
 * GetCapabilitiesRequestedEventHandler. ClassificationConfigViewModel subscribes to that event and
 * loads the capabilities.
 */
using System;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ConfigureClassifiers;
using UiPath.IntelligentOCR.Activities.Design.Utils;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.ViewModels;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels
{
    internal class ClassificationConfigHeaderViewModel : ViewModelBase
    {
        /// <summary>
        /// Carries the id of the classifier whose capabilities were requested; the parent grid view
        /// model listens and fetches them.
        /// </summary>
        public event EventHandler<string> GetCapabilitiesRequestedEventHandler;

        public ClassificationConfigHeaderViewModel(IClassifierProxy classifier, string minimumConfidence, bool showConfidenceSetting = true)
        {
            Check.NotNull(classifier, nameof(classifier));

            Classifier = classifier;
            ShowConfidenceSetting = showConfidenceSetting;
            // A missing value becomes "0". Because this goes through the setter, the value is
            // validated at construction.
            MinimumConfidence = minimumConfidence ?? 0.ToString();

            // The command can always run. Its parameter must be a non-null IClassifierProxy,
            // because ExecuteGetCapabilitiesCommand casts it and reads Id.
            GetCapabilitiesCommand = new RelayCommand(obj =>
            {
                ExecuteGetCapabilitiesCommand(obj);
            }, _ => true);
        }

        public IClassifierProxy Classifier { get; set; }

        public bool ShowConfidenceSetting { get; }

        public RelayCommand GetCapabilitiesCommand { get; }

        private string _minimumConfidence;

        public string MinimumConfidence
        {
            get => _minimumConfidence;
            set
            {
                _minimumConfidence = value;
                ValidateMinimumConfidence();
                OnPropertyChanged(nameof(MinimumConfidence));
            }
        }

        /// <summary>
        /// Passes the ValidationUtils check to ValidateRule under the MinimumConfidence key, with
        /// the 0–100 range message.
        /// </summary>
        private void ValidateMinimumConfidence()
        {
            ValidateRule(
                nameof(MinimumConfidence),
                string.Format(Properties.UiPath_IntelligentOCR_Activities_Design.ConfigureWizard_IntegerPercentageRangeRule, 0, 100),
                () => ValidationUtils.ValidateMinimumConfidence(_minimumConfidence));
        }

        private void ExecuteGetCapabilitiesCommand(object obj)
        {
            OnGetCapabilitiesRequestedEventHandler(((IClassifierProxy)obj).Id);
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void OnGetCapabilitiesRequestedEventHandler(string extractorId)
        {
            GetCapabilitiesRequestedEventHandler?.Invoke(this, extractorId);
        }
    }
}
