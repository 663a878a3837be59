/*
 * Holds the state of one node in a tree of extractor ID mappings: the mapped ID, a mapped checkbox
 * and, for document type and table nodes, a toggle-all checkbox. When a node receives options, it
 * hands the sub-options of its currently mapped ID down to each child through SetOptions, so
 * option changes flow from the top of the tree down. Each node listens to its own MappedId changes
 * to refresh its children, and to its children's MappedId changes to keep sibling mappings
 * distinct. The property setters raise the "ByUser" events, while the Set*Value methods change
 * state without raising them. Every change re-runs the MappedId validation rules.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Collections.Immutable;
using UiPath.TorvaVio.WPF.ViewModels;
using UiPath.TorvaVio.WPF.Converters;
using UiPath.TorvaVio.Utils;
using UiPath.IntelligentOCR.Activities.Common;
using UiPath.IntelligentOCR.Activities.Design.Properties;
using UiPath.IntelligentOCR.Activities.Design.Utils;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels
{
    internal class FieldConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// Each entry pairs an error message with a check that returns true when that aspect of
        /// MappedId is acceptable; ValidateMappedId evaluates them.
        /// </summary>
        private readonly List<(string ErrorMessage, Func<bool> ValidationRule)> _mappedIdValidationRules;
        private readonly ImmutableArray<FieldConfigViewModel> _children;
        private readonly IdMappingType _idMappingType;
        private bool _isIdMapped;
        private string _mappedId;
        private bool? _isToggleAllChecked;
        /// <summary>
        /// The taxonomy options this node can map to; Options mirrors their FieldIds for the
        /// selector.
        /// </summary>
        private readonly List<TaxonomyOption> _idOptions = new List<TaxonomyOption>();

        public FieldConfigViewModel(string extractorId, ImmutableArray<FieldConfigViewModel> children, IdMappingType idMappingType)
        {
            Check.NotEmpty(extractorId, nameof(extractorId));
            Check.NotNull(children, nameof(children));

            _children = children;
            _idMappingType = idMappingType;
            ExtractorId = extractorId;

            // At construction _idOptions is still empty, so every child starts with an empty
            // option list.
            UpdateChildrenCapabilities();
            InitChildrenEventHandlers();
            // Later MappedId changes on this node refresh the children's options through this
            // handler.
            PropertyChanged += OnMappedIdChanged;

            _mappedIdValidationRules = new List<(string ErrorMessage, Func<bool> ValidationRule)>
            {
                (UiPath_IntelligentOCR_Activities_Design.ConfigureWizard_ValueMustBeQuoted, () => ValidationUtils.ValidateMappedId(MappedId)),
                (UiPath_IntelligentOCR_Activities_Design.ConfigureWizard_ValueMustBeSet, IsOptionsSelectionValid),
            };
        }

        public event EventHandler<FieldMappingsChangedArgs> ChildMappingToggledByUser;

        public event EventHandler<ToggleAllMappingsChangedArgs> ToggleAllNodeMappingToggledByUser;

        public ObservableCollection<string> Options { get; } = new ObservableCollection<string>();

        public bool IsFieldMapping => _idMappingType == IdMappingType.Field;
        public bool IsDocTypeMapping => _idMappingType == IdMappingType.DocumentType;
        public bool IsTableMapping => _idMappingType == IdMappingType.Table;
        public string ExtractorId { get; }

        /// <summary>
        /// A document type node with exactly one option shows it as a label and maps it
        /// automatically in SetOptions, so the selector appears only for two or more. For example,
        /// 0 options shows the text box, 1 shows the label and 3 show the selector.
        /// </summary>
        public bool ShowOptionsSelector => _idMappingType != IdMappingType.DocumentType ? _idOptions.Any() : _idOptions.Count > 1;
        
        public bool ShowMappingTextBox => !_idOptions.Any();

        public bool ShowLabel => _idMappingType == IdMappingType.DocumentType && _idOptions.Count == 1;

        public bool IsIdMapped
        {
            get => _isIdMapped;
            // This setter is the user path and always raises ChildMappingToggledByUser; code that
            // must stay silent calls SetMappedCheckboxValue instead.
            set
            {
                SetMappedCheckboxValue(value);
                ChildMappingToggledByUser?.Invoke(this, new FieldMappingsChangedArgs(ExtractorId));
            }
        }

        public string MappedId
        {
            get => _mappedId;
            set
            {
                // Validation runs before the notification, so handlers reacting to MappedId, in
                // this node and in its parent, already see the updated errors.
                _mappedId = value;
                ValidateMappedId();
                OnPropertyChanged(nameof(MappedId));
            }
        }

        public bool? IsToggleAllChecked
        {
            get => _isToggleAllChecked;
            set
            {
                // An indeterminate (null) value from the checkbox is applied as unchecked, so the
                // checkbox leaves the partial state as false.
                var allChecked = value ?? false;
                SetToggleAllCheckboxesValue(allChecked);
                ToggleAllNodeMappingToggledByUser?.Invoke(this, new ToggleAllMappingsChangedArgs(ExtractorId, allChecked));
                // A table node keeps its mapped checkbox equal to toggle-all, so toggling it also
                // changes this node's own mapping.
                if (IsTableMapping)
                {
                    ChildMappingToggledByUser?.Invoke(this, new FieldMappingsChangedArgs(ExtractorId));
                }
                ValidateMappedId();
            }
        }

        /// <summary>
        /// Shows the deselect text when the box is checked or indeterminate and the select text
        /// when it is false; any node that is not a document type node gets the table wording.
        /// </summary>
        public string ToggleAllCheckboxToolTip => IsToggleAllChecked != false ?
            IsDocTypeMapping
                ? UiPath_IntelligentOCR_Activities_Design.ConfigureExtractionWizard_DeselectAll_DocType
                : UiPath_IntelligentOCR_Activities_Design.ConfigureExtractionWizard_DeselectAll_Table :
            IsDocTypeMapping
                ? UiPath_IntelligentOCR_Activities_Design.ConfigureExtractionWizard_SelectAll_DocType
                : UiPath_IntelligentOCR_Activities_Design.ConfigureExtractionWizard_SelectAll_Table;

        public bool ShowToggleAllCheckbox => IsDocTypeMapping || IsTableMapping;

        public void SetMappedCheckboxValue(bool newValue)
        {
            _isIdMapped = newValue;
            OnPropertyChanged(nameof(IsIdMapped));
            // Table nodes mirror the mapped value into toggle-all, which writes the same value
            // back to _isIdMapped.
            if (IsTableMapping)
            {
                SetToggleAllCheckboxesValue(newValue);
            }
            ValidateMappedId();
        }

        public void SetToggleAllCheckboxesValue(bool? allChecked)
        {
            _isToggleAllChecked = allChecked;
            // A null value marks a partial selection and leaves the mapped flag as it was.
            if (allChecked != null)
                _isIdMapped = allChecked.Value;

            OnPropertyChanged(nameof(IsToggleAllChecked));
            OnPropertyChanged(nameof(ToggleAllCheckboxToolTip));
            ValidateMappedId();
        }

        /// <summary>
        /// MappedId stores the quoted form. The setter goes through MappedId, so validation and
        /// notifications still run.
        /// </summary>
        private string UnderlyingMappedId
        {
            get => QuotedStringToUnquotedStringConverter.ConvertFromQuotedString(MappedId);
            set => MappedId = QuotedStringToUnquotedStringConverter.ConvertToQuotedString(value);
        }

        public string Label => string.IsNullOrWhiteSpace(UnderlyingMappedId) ? UiPath_IntelligentOCR_Activities_Design.ConfigureExtractionWizard_UnknownDocumentTypeId : UnderlyingMappedId;

        public void SetOptions(IEnumerable<TaxonomyOption> newIdOptions)
        {
            // The handler is detached so that resetting or auto-selecting MappedId does not
            // refresh the children repeatedly; they are refreshed once at the end.
            PropertyChanged -= OnMappedIdChanged;
            ResetOptions(newIdOptions);
            if (_idMappingType == IdMappingType.DocumentType && _idOptions.Count == 1)
            {
                // A lone document type option is mapped automatically and stored in its quoted
                // form.
                UnderlyingMappedId = _idOptions.Single().FieldId;
            }
            PropertyChanged += OnMappedIdChanged;
            UpdateChildrenCapabilities();
        }

        private void UpdateChildrenCapabilities()
        {
            if (!_children.Any())
            {
                return;
            }

            // Option FieldIds must be unique, because two matches make SingleOrDefault throw. If
            // nothing matches, each child receives an empty list.
            var mappedField = _idOptions.SingleOrDefault(field => field.FieldId == UnderlyingMappedId);
            var subFields = mappedField?.SubOptions?.ToList() ?? new List<TaxonomyOption>();
            foreach (var childBlock in _children)
            {
                childBlock.SetOptions(subFields);
            }
        }

        private void ResetOptions(IEnumerable<TaxonomyOption> newIdOptions)
        {
            // The previous values are assigned back after the rebuild so they are re-validated and
            // re-notified against the new options; assigning IsIdMapped also raises
            // ChildMappingToggledByUser.
            var prevMappedId = MappedId;
            var prevIsIdMapped = IsIdMapped;
            Options.Clear();
            // The leading empty entry lets the selector show no mapping.
            Options.Add(string.Empty);
            _idOptions.Clear();
            _idOptions.AddRange(newIdOptions ?? Enumerable.Empty<TaxonomyOption>());
            foreach (var option in _idOptions)
            {
                Options.Add(option.FieldId);
            }
            OnPropertyChanged(nameof(ShowOptionsSelector));
            OnPropertyChanged(nameof(ShowMappingTextBox));
            OnPropertyChanged(nameof(ShowLabel));
            MappedId = prevMappedId;
            IsIdMapped = prevIsIdMapped;
        }
        
        private void InitChildrenEventHandlers()
        {
            foreach (var child in _children)
            {
                child.PropertyChanged += ChildOnPropertyChanged;
            }
        }

        private void OnMappedIdChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(MappedId))
            {
                return;
            }

            UpdateChildrenCapabilities();
        }

        /// <summary>
        /// When mapping is defined for a child, we need to ensure that field mappings are unique through all the siblings
        /// </summary>
        private void ChildOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(MappedId))
            {
                return;
            }

            var child = (FieldConfigViewModel)sender;
            // Clearing a child's mapping needs no uniqueness check.
            if (string.IsNullOrEmpty(child.UnderlyingMappedId))
            {
                return;
            }

            EnsureUniqueMappedIdAmongSiblings(child);
        }

        private void EnsureUniqueMappedIdAmongSiblings(FieldConfigViewModel child)
        {
            // The check compares quoted values. At most one other sibling can hold the same value,
            // because each assignment clears the earlier holder, so SingleOrDefault finds at most
            // one.
            var siblingWithSameId = _children
                .SingleOrDefault(c => c != child && c.MappedId == child.MappedId);

            if (siblingWithSameId != null)
            {
                // The handler is detached around the clear so the sibling's reset is not handled
                // as a new mapping.
                siblingWithSameId.PropertyChanged -= ChildOnPropertyChanged;
                siblingWithSameId.MappedId = null;
                siblingWithSameId.PropertyChanged += ChildOnPropertyChanged;
            }
        }

        private void ValidateMappedId()
        {
            ValidateRules(nameof(MappedId), _mappedIdValidationRules);
        }

        private bool IsOptionsSelectionValid()
        {
            // Without a selector, free text or a fixed label is used, so an empty value is not
            // flagged here.
            if (!ShowOptionsSelector)
            {
                return true;
            }

            // A partial (null) toggle-all counts as checked. For example, a table node with
            // options, toggle-all checked and no mapped ID fails with "value must be set", while
            // the same node with toggle-all unchecked passes.
            var isToggleAllCheckboxChecked = ShowToggleAllCheckbox && (IsToggleAllChecked == true || IsToggleAllChecked == null);
            var isFieldMappingEnabled = IsFieldMapping && IsIdMapped;
            var wasManualSelectionPerformed = isToggleAllCheckboxChecked || isFieldMappingEnabled;
            return !string.IsNullOrEmpty(UnderlyingMappedId) || !wasManualSelectionPerformed;
        }
    }
}
