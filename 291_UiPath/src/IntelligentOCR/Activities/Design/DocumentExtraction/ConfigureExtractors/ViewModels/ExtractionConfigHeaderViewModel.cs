/*
 * Holds the column header state for one extractor: its alias and its minimum confidence text, both
 * validated through ValidateRule. Alias changes are written to an IAliasMapper passed in by the
 * caller, which also judges whether an alias is valid. The capabilities command does no work
 * itself; it raises GetCapabilitiesRequestedEventHandler with an extractor id for a listener to
 * handle.
 */
using System;

using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF.ViewModels;

using UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels.Aliases;
using UiPath.IntelligentOCR.Activities.Design.Utils;

using Properties = UiPath.IntelligentOCR.Activities.Design.Properties;
using WpfRelayCommand = UiPath.TorvaVio.WPF.RelayCommand;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels
{
    internal class ExtractionConfigHeaderViewModel : ViewModelBase
    {
        public ExtractionConfigHeaderViewModel(
            IExtractorProxy extractor,
            string minimumConfidence,
            IAliasMapper aliasMapper,
            bool showConfidenceSetting = true)
        {
            Check.NotNull(extractor, nameof(extractor));
            this.Extractor = extractor;
            this.ShowConfidenceSetting = showConfidenceSetting;
            // A null minimum confidence becomes "0"; assigning through the property runs
            // validation already during construction.
            this.MinimumConfidence = minimumConfidence ?? 0.ToString();

            this._aliasMapper = aliasMapper;
            // Starts from the alias the mapper already holds for this extractor id, or empty when
            // none is registered; the field is set directly, so nothing is registered here.
            this._alias = this._aliasMapper.TryGetAlias(extractor.Id, out var mappingAlias) ? mappingAlias : string.Empty;


            GetCapabilitiesCommand = new WpfRelayCommand(
                x =>
                {
                    ExecuteGetCapabilitiesCommand(x);
                },
                _ => true);

        }

        public IExtractorProxy Extractor { get; }
        #region Events

        public event EventHandler<string> GetCapabilitiesRequestedEventHandler;

        #endregion

        private string _minimumConfidence;
        private string _alias;
        private readonly IAliasMapper _aliasMapper;

        #region Alias
        public string Alias
        {
            get { return this._alias; }
            set
            {
                // The comparison uses the untrimmed value, so typing "a " over "a" passes this
                // check, trims back to "a", re-registers it and raises a change notification.
                if (this._alias == value) return;
                this._alias = value.Trim();
                RegisterAlias(this._alias);
                OnPropertyChanged(nameof(this.Alias));
            }
        }
        #endregion

        #region Minimum Confidence

        public bool ShowConfidenceSetting { get; }

        public string MinimumConfidence
        {
            get { return _minimumConfidence; }
            set
            {
                _minimumConfidence = value;
                ValidateMinimumConfidence();
                OnPropertyChanged(nameof(MinimumConfidence));
            }
        }

        public WpfRelayCommand GetCapabilitiesCommand { get; }

        /// <summary>
        /// Removes the existing mapping first, so a blank or rejected alias leaves the extractor
        /// with no alias registered; only a non-blank alias that the mapper accepts is registered
        /// again.
        /// </summary>
        public void RegisterAlias(string alias)
        {
            this._aliasMapper.DeleteMapping(this.Extractor.Id);
            if (!string.IsNullOrWhiteSpace(alias) && IsAliasValid(alias))
            {
                this._aliasMapper.RegisterAlias(this.Extractor.Id, alias);
            }
        }

        private void ExecuteGetCapabilitiesCommand(object obj)
        {
            OnGetCapabilitiesRequestedEventHandler(((IExtractorProxy)obj).Id);
        }

        #endregion

        private void ValidateMinimumConfidence()
        {
            // The message is formatted with the 0 to 100 range, and the check itself is left to
            // ValidationUtils on the raw text.
            var validationMessage = string.Format(Properties.UiPath_IntelligentOCR_Activities_Design.ConfigureWizard_IntegerPercentageRangeRule, 0, 100);
            ValidateRule(nameof(MinimumConfidence), validationMessage, () => ValidationUtils.ValidateMinimumConfidence(_minimumConfidence));
        }

        private bool IsAliasValid(string alias)
        {
            // The result is recorded as the Alias validation state, with a message naming the
            // alias, then returned for RegisterAlias to act on.
            bool valid = this._aliasMapper.IsAliasValid(this.Extractor.Id, alias);
            ValidateRule(nameof(this.Alias), string.Format(Design.Properties.UiPath_IntelligentOCR_Activities_Design.ConfigureWizard_UniqueAlias, alias), () => valid);
            return valid;
        }

        protected void OnGetCapabilitiesRequestedEventHandler(string extractorId)
        {
            GetCapabilitiesRequestedEventHandler?.Invoke(this, extractorId);
        }

        /// <summary>
        /// Re-applies the current Alias through the same delete-then-register path.
        /// </summary>
        public void RegisterAlias()
        {
            RegisterAlias(Alias);
        }
    }
}
