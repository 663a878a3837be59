/*
 * Holds the state of one grid cell: whether a taxonomy document type maps to one classifier's
 * document type, and the id it maps to. MappedId is entered either as free text or, after
 * SetOptions has supplied the classifier's document types, from a dropdown. Both rules are
 * registered under the MappedId key and are checked again whenever MappedId or IsIdMapped is
 * assigned. The Show* flags choose which input the view displays.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UiPath.IntelligentOCR.Activities.Design.Utils;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF.Converters;
using UiPath.TorvaVio.WPF.ViewModels;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels
{
    internal class ClassifierConfigViewModel : ViewModelBase
    {
        public ObservableCollection<string> Options { get; } = new ObservableCollection<string>();

        public ClassifierConfigViewModel(string classifierId)
        {
            Check.NotEmpty(classifierId, nameof(classifierId));

            ClassifierId = classifierId;

            // Both rules are registered under MappedId. The first is the ValidationUtils mapped-id
            // check, shown with the must-be-quoted message. The second, IsOptionsSelectionValid,
            // requires a selection while the dropdown is in use.
            _mappedIdValidationRules = new List<(string errorMessage, System.Func<bool> ruleCheck)>
            {
                (
                    Properties.UiPath_IntelligentOCR_Activities_Design.ConfigureWizard_ValueMustBeQuoted,
                    () =>
                    {
                        return ValidationUtils.ValidateMappedId(MappedId);
                    }
                ),
                (
                    Properties.UiPath_IntelligentOCR_Activities_Design.ConfigureWizard_ValueMustBeSet,
                    IsOptionsSelectionValid
                )
            };
        }

        public string ClassifierId { get; }

        public bool IsIdMapped
        {
            get => _isIdMapped;
            set
            {
                _isIdMapped = value;
                // The selection rule depends on IsIdMapped, so changing it must re-check MappedId
                // as well.
                ValidateMappedId();
                OnPropertyChanged(nameof(IsIdMapped));
            }
        }

        public string MappedId
        {
            get => _mappedId;
            set
            {
                _mappedId = value;
                ValidateMappedId();
                OnPropertyChanged(nameof(MappedId));
            }
        }

        public bool ShowMappingTextBox
        {
            get => _showMappingTextBox;
            // These three flags raise PropertyChanged only when the value actually changes.
            set { if (_showMappingTextBox != value) { _showMappingTextBox = value; OnPropertyChanged(nameof(ShowMappingTextBox)); } }
        }

        public bool ShowLabel
        {
            get => _showLabel;
            set { if (_showLabel != value) { _showLabel = value; OnPropertyChanged(nameof(ShowLabel)); } }
        }

        public bool ShowOptionsSelector
        {
            get => _showOptionsSelector;
            set { if (_showOptionsSelector != value) { _showOptionsSelector = value; OnPropertyChanged(nameof(ShowOptionsSelector)); } }
        }

        /// <summary>
        /// Converts MappedId to its unquoted form, so the emptiness check tests the value itself
        /// rather than its quoted form.
        /// </summary>
        private string UnderlyingMappedId => QuotedStringToUnquotedStringConverter.ConvertFromQuotedString(MappedId);

        private readonly List<(string errorMessage, System.Func<bool> ruleCheck)> _mappedIdValidationRules;
        private readonly List<string> _idOptions = new List<string>();

        private bool _isIdMapped;
        private string _mappedId;
        private bool _showLabel;
        private bool _showOptionsSelector;
        private bool _showMappingTextBox = true;

        /// <summary>
        /// Rebuilds the dropdown with a leading empty entry and then the document types; null
        /// counts as none. For example, ["A"] gives Options ["", "A"]: the dropdown and label are
        /// shown and the text box is hidden. An empty list gives just [""] and brings the text box
        /// back.
        /// </summary>
        public void SetOptions(string[] documentTypes)
        {
            var prevMappedId = MappedId;
            var prevIsMapped = IsIdMapped;

            Options.Clear();
            Options.Add(string.Empty);
            _idOptions.Clear();
            _idOptions.AddRange(documentTypes ?? new string[0]);

            foreach (var option in _idOptions)
            {
                Options.Add(option);
            }

            ShowOptionsSelector = _idOptions.Any();
            ShowMappingTextBox = !_idOptions.Any();
            ShowLabel = _idOptions.Count == 1;
            // The previous values are reassigned after ShowOptionsSelector has changed. This runs
            // the setters again, so validation is re-checked against the new input mode.
            MappedId = prevMappedId;
            IsIdMapped = prevIsMapped;
        }

        private void ValidateMappedId()
        {
            base.ValidateRules(nameof(MappedId), _mappedIdValidationRules);
        }

        /// <summary>
        /// Free-text mode always passes this rule. In dropdown mode, a cell marked as mapped fails
        /// while its unquoted MappedId is null or empty. An unmapped cell always passes.
        /// </summary>
        private bool IsOptionsSelectionValid()
        {
            if (!ShowOptionsSelector)
            {
                return true;
            }

            return !string.IsNullOrEmpty(UnderlyingMappedId) || !IsIdMapped;
        }
    }
}
