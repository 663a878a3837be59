/*
 * Source side of a mapper row whose source is unstructured: the user types a key that is used as
 * the query, instead of choosing a field. The row tracks edit mode and the edited key. A hint
 * popup is shown while edit mode is on and the key is still short, unless one of two suppression
 * flags is set. Add, remove and refresh requests are forwarded to the parent
 * SchemaMatchingViewModel.
 */
using System;
using System.Windows.Input;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Properties;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using C = UiPath.Shared.Activities.Design.Command;

namespace UiPath.ClipboardAI.ViewModels
{
    internal class UnstructuredSourceEntryViewModel : BaseSourceEntryViewModel
    {
        /// <summary>
        /// Keys of null or up to 3 characters show the popup. For example, "abc" shows it and
        /// "abcd" hides it.
        /// </summary>
        private const int EditKeyCharacterNumber = 3;

        private readonly string _initialKey;

        private bool _isEditModeEnabled;
        private string _editedKey;
        private bool _isEditKeyPopupVisible;
        /// <summary>
        /// Set by ForceCloseEditKeyPopup. Cleared whenever edit mode changes.
        /// </summary>
        private bool _dontShowEditKeyPopup = false;
        /// <summary>
        /// Set when the row did not start in add mode. Like the flag above, it is cleared on any
        /// edit-mode change.
        /// </summary>
        private bool _dontShowEditKeyPopupUntilReenablingEditMode = false;

        public UnstructuredSourceEntryViewModel(SchemaMatchingElement matchingElement, MatchingEntryViewModel matchingEntryViewModel, SchemaMatchingViewModel schemaMatchingViewModel, bool startingAddMode) : base(matchingElement, matchingEntryViewModel, schemaMatchingViewModel)
        {
            _isEditModeEnabled = schemaMatchingViewModel.InAddMode;
            _dontShowEditKeyPopupUntilReenablingEditMode = !startingAddMode;
            _editedKey = Element?.GetIdentifier();
            // Read after _editedKey is set, so it holds the element identifier from construction.
            _initialKey = EditedKey;
            ToolTipMessage = schemaMatchingViewModel.SchemaMatchingTypeViewModel.CanAddRemoveSource ? UiPath_ClipboardAI.AskInfoToExtract : UiPath_ClipboardAI.AskDifferentInfoToExtract;
            RefreshEditKeyPopupVisibility();
            EnableEditModeCommand = new C(() => IsEditModeEnabled = true);
        }

        /// <summary>
        /// True when a target exists and the typed key differs from the target key, so both are
        /// worth showing.
        /// </summary>
        public bool IsDisplayingKey => _matchingElement.TargetElement != null && EditedKey != null && _matchingElement.TargetElement.Key != EditedKey;
        public bool IsDisplayingValuePlaceholder => _matchingElement.TargetElement == null && Key == null;
        public ICommand EnableEditModeCommand { get; }

        public bool IsEditModeEnabled
        {
            get => _isEditModeEnabled;
            // Any toggle clears both suppression flags and recomputes the popup. Leaving edit mode
            // also refreshes the shown key and takes the row out of add mode.
            set
            {
                if (SetIfChanged(value, ref _isEditModeEnabled))
                {
                    _dontShowEditKeyPopupUntilReenablingEditMode = false;
                    _dontShowEditKeyPopup = false;
                    RefreshEditKeyPopupVisibility();
                    if (!IsEditModeEnabled)
                    {
                        RefreshDisplayingKey();
                        _matchingEntryViewModel.IsInAddMode = false;
                    }
                }
            }
        }

        public string EditedKey
        {
            get => _editedKey;
            set
            {
                if (!SetIfChanged(value, ref _editedKey)) return;
                RefreshEditKeyPopupVisibility();
            }
        }
        public bool IsEditKeyPopupVisible
        {
            get => _isEditKeyPopupVisible;
            set => SetIfChanged(value, ref _isEditKeyPopupVisible);
        }
        public string ToolTipMessage { get; }

        /// <summary>
        /// Whitespace is trimmed before FormatValue, and letter case is ignored under the current
        /// culture.
        /// </summary>
        public override bool IsCurrentKeyModified => ValueModified(Key, _editedKey);

        public override bool IsActive() => base.IsActive() || IsEditModeEnabled;
        public override bool CanEditSource => true;

        public override void ResetKey()
        {
            // When sources can be added or removed, this reverts to the element's current
            // identifier. Otherwise it reverts to the key captured at construction.
            EditedKey = _schemaMatchingViewModel.SchemaMatchingTypeViewModel.CanAddRemoveSource ? Element?.GetIdentifier() : _initialKey;
            RefreshDisplayingKey();
        }
        public override string GetNewKey() => EditedKey;
        /// <summary>
        /// While loading, the typed key formatted as a value is the query. Otherwise the element's
        /// own query is used, or null without an element.
        /// </summary>
        public override string GetQuery() => IsLoading ? EditedKey.FormatValue() : Element?.GetQuery();
        
        public override void UpdateElement(ISchemaElement element)
        {
            base.UpdateElement(element);
            // The element may now carry a different key or target, so the displayed key and
            // placeholder are recomputed.
            RefreshDisplayingKey();
            OnPropertyChanged(nameof(IsDisplayingValuePlaceholder));
        }
        public void TryRemoveLastEntry()
        {
            _schemaMatchingViewModel.TryRemoveLastEntry();
        }
        public void TryAddNewEntry()
        {
            _schemaMatchingViewModel.TryAddNewEntry();
        }

        public void RefreshSourceSchema()
        {
            _schemaMatchingViewModel.RefreshSourceSchemaAsync().DoNotAwait();
        }

        /// <summary>
        /// The popup stays hidden until edit mode is toggled, even if the key is short.
        /// </summary>
        public void ForceCloseEditKeyPopup()
        {
            _dontShowEditKeyPopup = true;
            IsEditKeyPopupVisible = false;
        }

        public void RefreshEditKeyPopupVisibility()
        {
            IsEditKeyPopupVisible = IsEditModeEnabled
                                   && !_dontShowEditKeyPopup
                                   && !_dontShowEditKeyPopupUntilReenablingEditMode
                                   && (EditedKey == null || EditedKey.Length <= EditKeyCharacterNumber);
        }

        private void RefreshDisplayingKey()
        {
            OnPropertyChanged(nameof(IsDisplayingKey));
            // Publishes the edited key as the displayed key.
            SimpleDisplayKey = EditedKey;
        }

        private bool ValueModified(string firstValue, string secondValue) => !string.Equals(firstValue?.Trim()?.FormatValue(), secondValue?.Trim()?.FormatValue(),
            StringComparison.CurrentCultureIgnoreCase);
    }
}
