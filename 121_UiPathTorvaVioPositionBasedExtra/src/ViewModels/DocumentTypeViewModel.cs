/*
 * View model for one document type in the template manager. It builds its child template view
 * models and the signature and handwriting field dropdowns from a DocumentTypeInfo. It also holds
 * the yes and no boolean synonyms as editable JSON-like text. Edits to the synonyms are parsed and
 * validated, and each valid edit raises BooleanSynonymsChanged with the parsed array. Toggling a
 * dropdown item raises FieldSettingsChanged through a callback that each item receives when it is
 * created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Newtonsoft.Json;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.WPF.Dialog;
using UiPath.TorvaVio.Data.Taxonomy;
using DocumentTaxonomy = UiPath.TorvaVio.Data.Taxonomy.DocumentTaxonomy;
using DocumentType = UiPath.TorvaVio.Data.Taxonomy.DocumentType;
using Field = UiPath.TorvaVio.Data.Taxonomy.Field;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Utils;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Controls.MultiSelectDropdown;
using UiPath.TorvaVio.WPF.ViewModels;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.ViewModels
{
    internal class DocumentTypeViewModel : ViewModelBase, ITemplateItemViewModel
    {
        private readonly IDialogService _dialogService;
        private bool _hasTemplate;
        private readonly bool _isSignatureFeatureEnabled;
        private readonly bool _isHandwritingFeatureEnabled;

        private bool _isViewCollapsed;
        private string _synonymsYes;
        private string _synonymsNo;
        private string _warningText;

        /// <summary>
        /// The add-recommended commands merge these into the user's yes list, ignoring case.
        /// </summary>
        public static readonly string[] DefaultBooleanSynonymsForYes = { "Yes", "X", "V", '✓'.ToString(), '✔'.ToString() };
        public static readonly string[] DefaultBooleanSynonymsForNo = { "No" };

        public event FieldSelectionChangedEventHandler FieldSettingsChanged;
        public event SynonymsChangedEventHandler BooleanSynonymsChanged;

        public string DocumentTypeName { get; }
        public string DocumentTypeId { get; }
        public ObservableCollection<TemplateViewModel> Templates { get; }
        public List<MultiSelectDropdownItemModel> SignatureFields { get; set; }
        /// <summary>
        /// False whenever the signature feature is off, because SignatureFields is then never
        /// assigned and stays null.
        /// </summary>
        public bool HasSignatureEligibleFields => SignatureFields != null && SignatureFields.Any();
        public List<MultiSelectDropdownItemModel> HandwritingFields { get; set; }
        public bool HasHandwritingEligibleFields => HandwritingFields != null && HandwritingFields.Any();

        /// <summary>
        /// The per-type field options are shown only while the type has at least one template and
        /// its view is expanded.
        /// </summary>
        public bool DisplayDocumentTypeFieldOptions => _hasTemplate && !_isViewCollapsed;

        public bool HasTemplate
        {
            get => _hasTemplate;
            set
            {
                // DisplayDocumentTypeFieldOptions depends on this flag, so it is notified as well;
                // IsViewCollapsed does the same.
                _hasTemplate = value;
                OnPropertyChanged(nameof(HasTemplate));
                OnPropertyChanged(nameof(DisplayDocumentTypeFieldOptions));
            }
        }

        public bool IsViewCollapsed
        {
            get => _isViewCollapsed;
            set
            {
                _isViewCollapsed = value;
                OnPropertyChanged(nameof(IsViewCollapsed));
                OnPropertyChanged(nameof(DisplayDocumentTypeFieldOptions));
            }
        }

        public string SynonymsYes
        {
            get => _synonymsYes;
            set
            {
                _synonymsYes = value;
                OnPropertyChanged(nameof(SynonymsYes));

                // The text is stored even when it fails to parse, so the user can keep editing it.
                // The validation error is set from the parse result, and listeners hear only about
                // valid lists. SynonymsNo follows the same steps.
                var isValid = TryParseSynonyms(SynonymsYes, out _);
                ValidateRule(
                    nameof(SynonymsYes),
                    Properties.TemplateManager.SynonymsNotValid,
                    () => isValid);

                if (isValid)
                {
                    OnBooleanSynonymsChanged(true);
                }
            }
        }

        public string SynonymsNo
        {
            get => _synonymsNo;
            set
            {
                _synonymsNo = value;
                OnPropertyChanged(nameof(SynonymsNo));

                var isValid = TryParseSynonyms(SynonymsNo, out _);
                ValidateRule(
                    nameof(SynonymsNo),
                    Properties.TemplateManager.SynonymsNotValid,
                    () => isValid);

                if (isValid)
                {
                    OnBooleanSynonymsChanged(false);
                }
            }
        }

        public string WarningText
        {
            get => _warningText;
            set
            {
                _warningText = value;
                OnPropertyChanged(nameof(WarningText));
                // HasWarnings is derived from this text, so it is re-notified with it.
                OnPropertyChanged(nameof(HasWarnings));
            }
        }

        public bool HasWarnings => !string.IsNullOrEmpty(WarningText);

        public ICommand AddRecommendedForYesCommand { get; }
        public ICommand AddRecommendedForNoCommand { get; }

        public DocumentTypeViewModel(
            DocumentTypeInfo documentTypeInfo,
            TemplateManagerWindowService windowService,
            TemplateProcessingService processingService,
            IDialogService dialogService,
            bool isSignatureFeatureEnabled,
            bool isHandwritingFeatureEnabled)
        {
            Check.NotNull(documentTypeInfo, nameof(documentTypeInfo));
            Check.NotNull(windowService, nameof(windowService));
            Check.NotNull(processingService, nameof(processingService));
            Check.NotNull(dialogService, nameof(dialogService));

            DocumentTypeName = documentTypeInfo.DocumentTypeName;
            DocumentTypeId = documentTypeInfo.DocumentTypeId;
            // Assigned through the property so that HasWarnings is notified too.
            WarningText = documentTypeInfo.WarningText;

            // The field is set directly, so no notifications fire during construction; after that,
            // the CollectionChanged handler below keeps it in sync.
            _hasTemplate = documentTypeInfo.Templates.Any();
            _dialogService = dialogService;

            _isSignatureFeatureEnabled = isSignatureFeatureEnabled;
            _isHandwritingFeatureEnabled = isHandwritingFeatureEnabled;

            // Each TemplateViewModel gets this instance as its parent.
            var templates = documentTypeInfo.Templates.Select(t => new TemplateViewModel(t, this, processingService, dialogService, windowService));
            Templates = new ObservableCollection<TemplateViewModel>(templates);

            Templates.CollectionChanged += (sender, args) =>
            {
                HasTemplate = Templates.Any();
            };

            if (isSignatureFeatureEnabled)
            {
                // Only Text fields can hold signatures; an item starts selected when its id is in
                // SignatureFieldsIds, compared without regard to case.
                SignatureFields = documentTypeInfo.TaxonomyFields
                    .Where(CanBeSignatureField)
                    .Select(f => CreateDropdownItem(documentTypeInfo.SignatureFieldsIds, f.FieldId, f.FieldName))
                    .ToList();
            }

            if (isHandwritingFeatureEnabled)
            {
                // Every field except tables is eligible for handwriting; the loop below then adds
                // each table column with the label "Table / Column", e.g. "Items / Price".
                HandwritingFields = documentTypeInfo.TaxonomyFields
                    .Where(CanBeHandwritingField)
                    .Select(f => CreateDropdownItem(documentTypeInfo.HandwritingFieldsIds, f.FieldId, f.FieldName))
                    .ToList();

                foreach (var tableField in documentTypeInfo.TaxonomyFields.Where(f => f.Type == FieldType.Table))
                {
                    HandwritingFields.AddRange(tableField.Components.Select(
                        f => CreateDropdownItem(documentTypeInfo.HandwritingFieldsIds, f.FieldId, $"{tableField.FieldName} / {f.FieldName}")));
                }
            }

            // The backing fields are set directly, so no validation runs and no
            // BooleanSynonymsChanged fires at load. Both arrays must be non-null, because Select
            // throws on null.
            _synonymsYes = FormatSynonymsList(documentTypeInfo.SynonymsForBooleanYes);
            _synonymsNo = FormatSynonymsList(documentTypeInfo.SynonymsForBooleanNo);

            AddRecommendedForYesCommand = new RelayCommand(_ => ExecuteAddRecommendedForYesCommand());
            AddRecommendedForNoCommand = new RelayCommand(_ => ExecuteAddRecommendedForNoCommand());
        }

        private static string FormatSynonymsList(string[] synonyms)
        {
            // Quotes each entry and joins with commas, e.g. ["Yes", "X"] becomes "Yes", "X" with
            // the quotes kept; TryParseSynonyms can read this form back.
            return string.Join(", ", synonyms.Select(s => $"\"{s}\""));
        }

        private MultiSelectDropdownItemModel CreateDropdownItem(string[] selectedIds, string id, string name)
        {
            // Every item gets OnFieldsSettingsChanged as its callback, so a toggle in either
            // dropdown raises the same event.
            return new MultiSelectDropdownItemModel(id, name, selectedIds.CaseInsensitiveContains(id), OnFieldsSettingsChanged);
        }

        private void OnFieldsSettingsChanged()
        {
            // With both features off no dropdowns exist, so the event is suppressed.
            if (_isSignatureFeatureEnabled || _isHandwritingFeatureEnabled)
            {
                FieldSettingsChanged?.Invoke();
            }
        }

        private bool CanBeSignatureField(Field field)
        {
            return field.Type == FieldType.Text;
        }

        private bool CanBeHandwritingField(Field field)
        {
            return field.Type != FieldType.Table;
        }

        private void OnBooleanSynonymsChanged(bool value)
        {
            // The current text is parsed again, and value selects which list is parsed and
            // reported: true for yes, false for no.
            if (TryParseSynonyms(value ? SynonymsYes : SynonymsNo, out var synonyms))
            {
                BooleanSynonymsChanged?.Invoke(DocumentTypeId, value, synonyms);
            }
        }

        private void ExecuteAddRecommendedForNoCommand()
        {
            if (TryParseSynonyms(SynonymsNo, out var recommendedList))
            {
                // Union keeps the user's entries first, drops their duplicates and appends only
                // the defaults not already present, ignoring case; e.g. "no", "Z" stays "no", "Z".
                var allSynonyms = recommendedList.Union(DefaultBooleanSynonymsForNo, StringComparer.OrdinalIgnoreCase).ToArray();
                // Assigning through the property re-validates the text and raises
                // BooleanSynonymsChanged.
                SynonymsNo = FormatSynonymsList(allSynonyms);

                return;
            }

            // The current text does not parse, so it is left unchanged and the user is asked to
            // fix it first.
            _dialogService.ShowMessage(Properties.TemplateManager.FixSynonymsExpressionFirst, null);
        }

        private void ExecuteAddRecommendedForYesCommand()
        {
            if (TryParseSynonyms(SynonymsYes, out var recommendedList))
            {
                // For example, "yes", "Z" becomes "yes", "Z", "X", "V", "✓", "✔"; "Yes" is dropped
                // because it matches "yes".
                var allSynonyms = recommendedList.Union(DefaultBooleanSynonymsForYes, StringComparer.OrdinalIgnoreCase).ToArray();
                SynonymsYes = FormatSynonymsList(allSynonyms);

                return;
            }

            _dialogService.ShowMessage(Properties.TemplateManager.FixSynonymsExpressionFirst, null);
        }

        private bool TryParseSynonyms(string text, out string[] synonyms)
        {
            // Strips leading and trailing bracket and brace characters, so both "a", "b" and ["a",
            // "b"] are accepted. Blank text counts as a valid empty list.
            text = text.Trim('[', ']', '{', '}');
            if (string.IsNullOrWhiteSpace(text))
            {
                synonyms = Array.Empty<string>();
                return true;
            }

            try
            {
                // Will also validate the syntax used
                synonyms = JsonConvert.DeserializeObject<string[]>("[" + text + "]");
                return true;
            }
            catch
            {
                // Any parse exception makes the input invalid, and the output is an empty array.
                synonyms = Array.Empty<string>();
                return false;
            }
        }
    }
}
