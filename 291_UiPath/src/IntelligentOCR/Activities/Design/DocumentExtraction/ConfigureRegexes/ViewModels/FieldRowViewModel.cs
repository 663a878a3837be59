/*
 * Represents one row of a tree for editing regexes per document type: a document type row at
 * nesting level 0, field or table rows at level 1, and component or rows-expression rows at level
 * 2, each made by its own factory method. A row holds an expression, its regex options and an
 * optional builder model deserialized from a string, and it revalidates after any of these
 * changes. The user can type the pattern directly, which marks it as user-modified and drops the
 * builder model. The user can also use the builder dialog, which replaces all three and clears
 * that mark.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder.ViewModels;
using UiPath.IntelligentOCR.Activities.Design.Properties;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Behaviors;
using UiPath.TorvaVio.WPF.ViewModels;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.ViewModels
{
    internal class FieldRowViewModel : ViewModelBase, ICollapsible
    {
        /// <summary>
        /// Fixed at construction. IsDocumentTypeRow, IsTableRow, IsRowsExpression and
        /// IsExpressionRow are all derived from it.
        /// </summary>
        private readonly IdMappingType _rowType;
        private readonly IReadOnlyList<FieldRowViewModel> _collapsibleChildren;

        private string _expression;

        private RegexPartsModel _regexBuilderModel;

        private RegexOptions _options;

        /// <summary>
        /// False for expressions loaded through the constructor or set from the builder dialog, and
        /// true once the user types the expression.
        /// </summary>
        private bool _isExpressionModifiedByTheUserByUser;

        private bool _isSelected;

        private FieldRowViewModel(DocumentType documentType, string id, string displayName,
            int nestingLevel, IdMappingType mappingType,
            string expression, string regexBuilderModel, RegexOptions options,
            ImmutableArray<FieldRowViewModel> children)
        {
            Check.NotNull(documentType, nameof(documentType));
            Check.NotEmpty(id, nameof(id));
            Check.NotEmpty(displayName, nameof(displayName));
            Check.NotNull(children, nameof(children));

            DocumentType = documentType;
            Id = id;
            DisplayName = displayName;
            NestingLevel = nestingLevel;

            // Set through Expression rather than ExpressionEnteredByTheUser, so a loaded pattern
            // is not marked as user-modified and the builder model set next is kept.
            Expression = expression;
            // Null or empty text means the row has no builder model.
            RegexBuilderModel = string.IsNullOrEmpty(regexBuilderModel) ? null : RegexPartsModel.Deserialize(regexBuilderModel);

            Options = options;

            ExpandCollapseCommand = new RelayCommand(_ => OnExpandCollapse?.Invoke(this, EventArgs.Empty));
            EditExpressionCommand = new RelayCommand(_ => ExecuteEditExpressionCommand());


            _rowType = mappingType;
            _collapsibleChildren = children.ToImmutableArray();
        }

        public static FieldRowViewModel CreateDocumentTypeRow(DocumentType documentType, ImmutableArray<FieldRowViewModel> children)
        {
            // Document type rows have no expression, no builder model and no options, and take
            // their id and name from the document type.
            return new FieldRowViewModel(documentType,
                documentType.DocumentTypeId, documentType.Name, 0, IdMappingType.DocumentType,
                string.Empty, string.Empty, RegexOptions.None, children);
        }

        public static FieldRowViewModel CreateFieldRow(DocumentType documentType,
            string fieldId, string fieldName, IdMappingType type,
            string expression, string regexBuilderModel, RegexOptions options, ImmutableArray<FieldRowViewModel> children)
        {
            // The type argument picks the kind of level 1 row. For example, IdMappingType.Table
            // makes IsTableRow and IsExpressionRow true.
            return new FieldRowViewModel(documentType, fieldId, fieldName, 1, type,
                expression, regexBuilderModel, options, children);
        }


        public static FieldRowViewModel CreateComponentRow(DocumentType documentType,
            string fieldId, string fieldName, string expression, string regexBuilderModel, RegexOptions options)
        {
            // Component rows are leaves mapped as IdMappingType.Field, so they count as expression
            // rows.
            return new FieldRowViewModel(documentType, fieldId, fieldName, 2, IdMappingType.Field,
                expression, regexBuilderModel, options, ImmutableArray<FieldRowViewModel>.Empty);
        }

        public static FieldRowViewModel CreateRowsExpressionRow(DocumentType documentType,
            string fieldId, string fieldName, string expression, string regexBuilderModel, RegexOptions options)
        {
            // Rows-expression rows are leaves whose type makes both IsRowsExpression and
            // IsExpressionRow true.
            return new FieldRowViewModel(documentType, fieldId, fieldName, 2, IdMappingType.Rows,
                expression, regexBuilderModel, options, ImmutableArray<FieldRowViewModel>.Empty);
        }

        public event EventHandler<EventArgs> OnExpandCollapse;
        public RelayCommand EditExpressionCommand { get; private set; }


        public DocumentType DocumentType { get; }
        public string Id { get; }
        public string DisplayName { get; }
        public int NestingLevel { get; }

        /// <summary>
        /// Both properties expose the same children list, typed for the collapsible behaviour and
        /// for the row view model.
        /// </summary>
        public IReadOnlyList<UiPath.TorvaVio.WPF.Behaviors.ICollapsible> CollapsibleChildren => _collapsibleChildren;
        public IReadOnlyList<FieldRowViewModel> Children => _collapsibleChildren;

        public RelayCommand ExpandCollapseCommand { get; }


        public bool IsDocumentTypeRow => _rowType == IdMappingType.DocumentType;

        public bool IsTableRow => _rowType == IdMappingType.Table;

        public bool IsRowsExpression => _rowType == IdMappingType.Rows;
        /// <summary>
        /// Field, table and rows-expression rows carry an editable expression. Document type rows
        /// do not.
        /// </summary>
        public bool IsExpressionRow => _rowType == IdMappingType.Field
                                    || _rowType == IdMappingType.Table
                                    || _rowType == IdMappingType.Rows;

        public string ExpressionEnteredByTheUser
        {
            get => _expression;
            set
            {
                // Shares the backing field with Expression. This setter is the one used for direct
                // user edits.
                _expression = value;

                // flag to know if the value is modified by the user in the FieldRowView.
                IsExpressionModifiedByTheUser = true;

                // reset the regex builder model if user updates the expression.
                RegexBuilderModel = null;

                ValidateInput();
                // Both names are raised because both properties read the same field.
                OnPropertyChanged(nameof(ExpressionEnteredByTheUser));
                OnPropertyChanged(nameof(Expression));
            }
        }

        // Gets or sets the effective regex
        public string Expression
        {
            get => _expression;
            set
            {
                // Unlike ExpressionEnteredByTheUser, this path leaves the user-modified flag and
                // the builder model untouched, which the builder dialog result relies on.
                _expression = value;

                ValidateInput();
                OnPropertyChanged(nameof(Expression));
                OnPropertyChanged(nameof(ExpressionEnteredByTheUser));
            }
        }



        public RegexPartsModel RegexBuilderModel
        {
            get => _regexBuilderModel;
            set
            {
                _regexBuilderModel = value;

                ValidateInput();
                OnPropertyChanged(nameof(RegexBuilderModel));
            }
        }

        public RegexOptions Options
        {
            get => _options;
            set
            {
                _options = value;

                ValidateInput();
                OnPropertyChanged(nameof(Options));
            }
        }

        public bool IsExpressionModifiedByTheUser
        {
            get => _isExpressionModifiedByTheUserByUser;
            set
            {
                _isExpressionModifiedByTheUserByUser = value;

                ValidateInput();

                OnPropertyChanged(nameof(IsExpressionModifiedByTheUser));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        private void ValidateInput()
        {
            // An empty expression passes, and otherwise the pattern must parse. The rule is keyed
            // by the name ExpressionEnteredByTheUser.
            ValidateRule(nameof(ExpressionEnteredByTheUser), Design.Properties.UiPath_IntelligentOCR_Activities_Design.ConfigureRegexExtractorWizard_RegexIsInvalid,
                            () => string.IsNullOrEmpty(ExpressionEnteredByTheUser) || IsRegexValid(ExpressionEnteredByTheUser));
            // Options are rechecked on every call, even when only the expression changed.
            ValidateRule(nameof(Options), Design.Properties.UiPath_IntelligentOCR_Activities_Design.ConfigureRegexExtractorWizard_TheOptionsCombinationIsNotValid,
                                        () => IsRegexOptionsValid(Options));
        }

        private bool IsRegexOptionsValid(RegexOptions options)
        {
            try
            {
                // The fixed pattern only makes Regex check the options. A rejected combination
                // throws an ArgumentException subtype.
                _ = Regex.Match("", "exp", options);
            }
            catch (ArgumentException)
            {
                return false;
            }

            return true;
        }

        private bool IsRegexValid(string expression)
        {
            // Empty returns false here, but ValidateInput accepts empty before calling this.
            if (string.IsNullOrEmpty(expression)) return false;
            try
            {
                // Matching against empty input still forces the pattern to be parsed, and a parse
                // error surfaces as an ArgumentException.
                _ = Regex.Match("", expression);
            }
            catch (ArgumentException)
            {
                return false;
            }

            return true;
        }

        private void ExecuteEditExpressionCommand()
        {
            // The builder model is copied by a serialize and deserialize round trip, so the dialog
            // works on its own instance rather than the row's.
            var regexPartsModel = RegexBuilderModel!=null ? RegexPartsModel.Deserialize(RegexBuilderModel.Serialize()):null;
            var regExBuilderDialog = new Builder.RegExBuilderDialog(ExpressionEnteredByTheUser, Options, IsExpressionModifiedByTheUser, regexPartsModel);

            // ShowDialog returns a nullable bool, so a cancelled or closed dialog leaves the row
            // as it was.
            if (regExBuilderDialog.ShowDialog() == true)
            {
                // Expression is used instead of ExpressionEnteredByTheUser so the builder model is
                // not reset. The new model is then built from the dialog's parts, and the
                // user-modified flag is cleared last.
                Expression = regExBuilderDialog.Pattern;
                Options = regExBuilderDialog.Options;
                RegexBuilderModel = new RegexPartsModel(regExBuilderDialog.Parts.ToList());
                IsExpressionModifiedByTheUser = false;
            }
        }
    }
}
