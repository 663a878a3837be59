/*
 * Backs a dialog for editing regular-expression settings per document type, field, table rows
 * expression and table column. Create loads the document taxonomy, and the constructor then fills
 * the incoming configuration so that each taxonomy entry has a configuration object, builds a tree
 * of row view models from it, and flattens that tree into GridRows. GetConfiguration walks
 * GridRows back into configuration objects and drops every entry that has no expression. A JSON
 * snapshot of that result, taken once at construction, is what cancel compares against to detect
 * unsaved edits. Save goes ahead only when no grid row reports errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IntelligentOCR.Activities.DataExtraction.Regex.Configuration;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels;
using UiPath.IntelligentOCR.Activities.Design.Properties;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Behaviors;
using UiPath.TorvaVio.WPF.Dialog;
using UiPath.TorvaVio.WPF.ViewModels;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.ViewModels
{
    internal class ConfigureExpressionViewModel : ViewModelBase, ICancelConfirmation
    {
        /// <summary>
        /// Joined to a table field id with a dot to form the id of that table's rows expression
        /// row, so a table field "Items" gets the row id "Items.Rows".
        /// </summary>
        private const string TableRowsIdSuffix = "Rows";

        /// <summary>
        /// Raised by OnCloseConfirmed on both the confirmed-cancel path and the save path, so a
        /// listener that closes the dialog reacts to either one.
        /// </summary>
        public event EventHandler? OnCancelConfirmed;

        public RelayCommand CancelCommand { get; private set; }

        /// <summary>
        /// Confirming raises OnCancelConfirmed and declining does nothing, leaving the dialog open
        /// with its edits.
        /// </summary>
        public ActionContext CancelCommandActionContext { get; private set; }

        public RelayCommand SaveCommand { get; private set; }

        /// <summary>
        /// Flat grid order: each document type row, then each of its field rows, each followed
        /// directly by that field's own children (the rows expression row, then the column rows).
        /// </summary>
        public ImmutableArray<FieldRowViewModel> GridRows { get; }

        public bool IsConfigBoundToAVariable { get; }

        private readonly ApplicationCommandsFactory _applicationCommandsFactory;
        private readonly DocumentTaxonomy _documentTaxonomy;
        /// <summary>
        /// JSON of GetConfiguration taken after the configuration has been filled and the grid
        /// built; IsDirty compares new snapshots against this one.
        /// </summary>
        private readonly string _initialSerializedConfig;

        private ConfigureExpressionViewModel(
            IDialogService dialogService,
            DocumentTaxonomy taxonomy,
            DocumentTypeExpressionConfiguration[] configuration,
            bool isIsConfigBoundToAVariable,
            Action onSaveCallback
        )
        {
            _applicationCommandsFactory = new ApplicationCommandsFactory(dialogService);

            _documentTaxonomy = taxonomy;
            IsConfigBoundToAVariable = isIsConfigBoundToAVariable;

            // Copied into a list so CreateOrExtendConfiguration can append document types that the
            // incoming array lacks.
            var documentTypeExpressionConfigurations = configuration.ToList();

            // Has to run before CreateGridRows, because CreateViewModelHierarchy looks entries up
            // with Single and throws when a taxonomy document type, field or column has no entry.
            CreateOrExtendConfiguration(documentTypeExpressionConfigurations, _documentTaxonomy);

            GridRows = CreateGridRows(documentTypeExpressionConfigurations);

            // The snapshot comes from the grid and not from the input, and GetConfiguration leaves
            // out empty entries, so placeholders added just above do not count as unsaved changes.
            _initialSerializedConfig = Newtonsoft.Json.JsonConvert.SerializeObject(GetConfiguration());

            InitializeCommands(onSaveCallback);
        }

        /// <summary>
        /// Async factory because the taxonomy is loaded asynchronously; the constructor is private
        /// and expects a loaded taxonomy.
        /// </summary>
        public static async Task<ConfigureExpressionViewModel> Create(
            IDialogService dialogService,
            IFileTaxonomyProvider fileTaxonomyProvider,
            DocumentTypeExpressionConfiguration[] configuration,
            bool isConfigBindedToAVariable,
            Action onSaveCallback
        )
        {
            Check.NotNull(dialogService, nameof(dialogService));
            Check.NotNull(fileTaxonomyProvider, nameof(fileTaxonomyProvider));
            Check.NotNull(onSaveCallback, nameof(onSaveCallback));
            Check.NotNull(configuration, nameof(configuration));

            // Passing CancellationToken.None means this load cannot be cancelled from here.
            var taxonomy = await fileTaxonomyProvider
                .LoadDocumentTaxonomyAsync(CancellationToken.None);

            return new ConfigureExpressionViewModel(
                dialogService,
                taxonomy,
                configuration,
                isConfigBindedToAVariable,
                onSaveCallback
            );
        }

        /// <summary>
        /// A document type with two fields where only one has an expression yields one entry
        /// holding that single field; a document type with no expressions at all is left out.
        /// </summary>
        public DocumentTypeExpressionConfiguration[] GetConfiguration()
        {
            return GridRows
                // just the document type rows
                .Where(r => r.IsDocumentTypeRow)
                .Select(GetDocumentTypeConfig)
                // skip the document types that do not contain any config
                .Where(dtc => dtc.FieldConfiguration.Any())
                .ToArray();
        }

        /// <summary>
        /// Turns each child of a document type row into a table or field configuration; children
        /// that produce null carry no expression and are filtered out.
        /// </summary>
        private static DocumentTypeExpressionConfiguration GetDocumentTypeConfig(FieldRowViewModel documentTypeRow)
        {
            var documentTypeConfig = new DocumentTypeExpressionConfiguration
            {
                DocumentTypeId = documentTypeRow.Id
            };
            var fieldConfigurations = documentTypeRow
                .CollapsibleChildren
                .Cast<FieldRowViewModel>()
                .Select(
                    fieldRow =>
                    fieldRow.IsTableRow
                        //  in this case we add a table config
                        ? GetTableConfiguration(fieldRow)
                        //  otherwise we add a default field configuration
                        : GetFieldConfiguration(fieldRow)
                )
                .Where(fc => fc is not null);

            // The null-forgiving operator is backed by the Where above, which removed the null
            // entries.
            documentTypeConfig.FieldConfiguration.AddRange(fieldConfigurations!);
            return documentTypeConfig;
        }

        [SuppressMessage(
            "Style",
            "IDE0066:Convert switch statement to expression",
            Justification = "Prefering good readability"
        )]
        private static TableFieldExpressionConfiguration? GetTableConfiguration(FieldRowViewModel tableRow)
        {
            // The table's own expression is copied even when empty; Model is serialized only when
            // the row has a regex builder model.
            var tableFieldConfiguration = new TableFieldExpressionConfiguration
            {
                FieldId = tableRow.Id,
                Expression = tableRow.ExpressionEnteredByTheUser,
                Model = tableRow.RegexBuilderModel?.Serialize(),
                Options = tableRow.Options
            };

            foreach (var rowEntry in tableRow.CollapsibleChildren.Cast<FieldRowViewModel>())
            {
                // The rows expression row becomes RowConfiguration even when its expression is
                // empty; if several such rows existed, the last one would win.
                if (rowEntry.IsRowsExpression)
                {
                    tableFieldConfiguration.RowConfiguration =
                    new ExpressionConfiguration
                    {
                        Expression = rowEntry.ExpressionEnteredByTheUser,
                        Model = rowEntry.RegexBuilderModel?.Serialize(),
                        Options = rowEntry.Options
                    };
                }
                else
                {
                    // Column rows without an expression come back as null and are not added.
                    var fieldConfiguration = GetFieldConfiguration(rowEntry);
                    if (fieldConfiguration != null)
                    {
                        tableFieldConfiguration.ColumnConfigurations.Add(fieldConfiguration);
                    }
                }
            }

            // if no config was added (both for the table and its columns, don't return this table config)
            if (string.IsNullOrEmpty(tableFieldConfiguration.Expression))
            {
                // A table is kept when its own expression, its rows expression, or at least one
                // column has text. With an empty table expression, an empty rows expression and
                // one column holding \d+, the column list is non-empty, so the table is returned.
                if (string.IsNullOrEmpty(tableFieldConfiguration.RowConfiguration?.Expression)
                    && !tableFieldConfiguration.ColumnConfigurations.Any())
                {
                    return null;
                }
            }

            return tableFieldConfiguration;
        }

        [SuppressMessage(
            "Style",
            "IDE0046:Convert to conditional expression",
            Justification = "Prefering good readability"
        )]
        private static FieldExpressionConfiguration? GetFieldConfiguration(FieldRowViewModel fieldRow)
        {
            // A null or empty expression means nothing is saved for this field, even if its
            // options were changed.
            if (string.IsNullOrEmpty(fieldRow.ExpressionEnteredByTheUser))
            {
                return null;
            }

            return new FieldExpressionConfiguration
            {
                FieldId = fieldRow.Id,
                Expression = fieldRow.ExpressionEnteredByTheUser,
                Model = fieldRow.RegexBuilderModel?.Serialize(),
                Options = fieldRow.Options
            };
        }

        /// <summary>
        /// Adds missing entries so that each taxonomy document type, field, table rows expression
        /// and table column has a configuration object, matching ids without regard to case.
        /// Existing entries are left as they are. Entries whose ids are not in the taxonomy stay in
        /// the list, but the grid is built only from the taxonomy, so GetConfiguration does not
        /// return them.
        /// </summary>
        private static void CreateOrExtendConfiguration(
            List<DocumentTypeExpressionConfiguration> configuration,
            DocumentTaxonomy taxonomy
        )
        {
            foreach (var docType in taxonomy.DocumentTypes)
            {
                var documentTypeExpressionConfiguration =
                    configuration.FirstOrDefault(d =>
                        string.Equals(d.DocumentTypeId, docType.DocumentTypeId, StringComparison.OrdinalIgnoreCase));
                // A document type missing from the incoming configuration gets an empty entry so
                // the field loop below has somewhere to add fields.
                if (documentTypeExpressionConfiguration == null)
                {
                    documentTypeExpressionConfiguration = new DocumentTypeExpressionConfiguration
                    {
                        DocumentTypeId = docType.DocumentTypeId
                    };
                    configuration.Add(documentTypeExpressionConfiguration);
                }

                foreach (var field in docType.Fields)
                {
                    var fieldConfiguration = documentTypeExpressionConfiguration
                        .FieldConfiguration
                        .FirstOrDefault(d => string.Equals(d.FieldId, field.FieldId, StringComparison.OrdinalIgnoreCase));

                    if (fieldConfiguration == null)
                    {
                        // The object type follows the taxonomy field type; new entries default to
                        // case-insensitive matching.
                        fieldConfiguration = field.Type == DocumentProcessing.Contracts.Taxonomy.FieldType.Table
                            ? new TableFieldExpressionConfiguration()
                            : new FieldExpressionConfiguration();
                        fieldConfiguration.FieldId = field.FieldId;
                        fieldConfiguration.Options = System.Text.RegularExpressions.RegexOptions.IgnoreCase;
                        documentTypeExpressionConfiguration.FieldConfiguration.Add(fieldConfiguration);
                    }
                    //if it's a table then check that its columns config is created
                    if (fieldConfiguration is TableFieldExpressionConfiguration tableFieldConfiguration)
                    {
                        //create the rows config if missing
                        tableFieldConfiguration.RowConfiguration ??= new ExpressionConfiguration
                        {
                            Options = System.Text.RegularExpressions.RegexOptions.IgnoreCase
                        };
                        //go thought all table columns and create there config if missing
                        foreach (var fieldComponent in field.Components)
                        {
                            // Columns that already have a configuration, compared by id ignoring
                            // case, are kept untouched.
                            if (tableFieldConfiguration.ColumnConfigurations.Any(fc =>
                                    string.Equals(fc.FieldId, fieldComponent.FieldId,
                                        StringComparison.OrdinalIgnoreCase)))
                            {
                                continue;
                            }

                            var tableColumn = new FieldExpressionConfiguration
                            {
                                FieldId = fieldComponent.FieldId,
                                Options = System.Text.RegularExpressions.RegexOptions.IgnoreCase
                            };
                            tableFieldConfiguration.ColumnConfigurations.Add(tableColumn);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the tree of row view models first, then flattens it into the order the grid
        /// displays.
        /// </summary>
        private ImmutableArray<FieldRowViewModel> CreateGridRows(List<DocumentTypeExpressionConfiguration> configurations)
        {
            var viewModelHierarchy = CreateViewModelHierarchy(configurations);
            var gridRows = UnfoldViewModelHierarchy(viewModelHierarchy);
            return gridRows;
        }

        /// <summary>
        /// Walks the taxonomy, not the configuration, so rows appear in taxonomy order. Each Single
        /// expects exactly one matching entry; two entries whose ids differ only in case would make
        /// it throw.
        /// </summary>
        private List<FieldRowViewModel> CreateViewModelHierarchy(
            List<DocumentTypeExpressionConfiguration> configurations
        )
        {
            List<FieldRowViewModel> documentTypeRowViewModels = new();
            foreach (var docType in _documentTaxonomy.DocumentTypes)
            {
                // Collects this document type's field rows, which become the children of its
                // document type row.
                var fieldRows = ImmutableArray.CreateBuilder<FieldRowViewModel>();
                var documentTypeConfig = configurations
                    .Single(d => string.Equals(d.DocumentTypeId, docType.DocumentTypeId, StringComparison.OrdinalIgnoreCase));

                foreach (var field in docType.Fields)
                {
                    var fieldConfig = documentTypeConfig
                        .FieldConfiguration
                        .Single(f => string.Equals(f.FieldId, field.FieldId, StringComparison.OrdinalIgnoreCase));

                    var tableFieldRows = ImmutableArray.CreateBuilder<FieldRowViewModel>();
                    // Rows expression and column rows are built only when the entry is a table
                    // configuration; other fields get an empty child list.
                    if (fieldConfig is TableFieldExpressionConfiguration tableFieldConfig)
                    {
                        // Not null here, because CreateOrExtendConfiguration filled any missing
                        // RowConfiguration.
                        var tableRowsConfig = tableFieldConfig.RowConfiguration;
                        var tableRowsEntry = FieldRowViewModel.CreateRowsExpressionRow(
                            docType,
                            $"{field.FieldId}.{TableRowsIdSuffix}",
                            UiPath_IntelligentOCR_Activities_Design.ConfigureRegexExtractorWizard_TableRowsExpressionHeader,
                            tableRowsConfig.Expression,
                            tableRowsConfig.Model,
                            tableRowsConfig.Options);
                        tableFieldRows.Add(tableRowsEntry);
                        //create an entry for each column

                        foreach (var component in field.Components)
                        {
                            //find its config
                            var columnConfig = tableFieldConfig
                                .ColumnConfigurations
                                .Single(f =>
                                    string.Equals(f.FieldId, component.FieldId, StringComparison.OrdinalIgnoreCase)
                                );

                            //create view model
                            var tableFieldEntry = FieldRowViewModel.CreateComponentRow(
                                docType,
                                component.FieldId,
                                component.FieldName,
                                columnConfig.Expression,
                                columnConfig.Model,
                                columnConfig.Options);
                            tableFieldRows.Add(tableFieldEntry);
                        }
                    }

                    // The row's mapping type follows the taxonomy field type, Table for table
                    // fields and Field otherwise.
                    var extractorType = field.Type == DocumentProcessing.Contracts.Taxonomy.FieldType.Table
                        ? IdMappingType.Table
                        : IdMappingType.Field;
                    // The field row receives the child rows built above, which is how a table row
                    // reaches its rows expression and column rows.
                    var fieldRowEntry = FieldRowViewModel.CreateFieldRow(
                        docType,
                        field.FieldId,
                        field.FieldName,
                        extractorType,
                        fieldConfig.Expression,
                        fieldConfig.Model,
                        fieldConfig.Options,
                        tableFieldRows.ToImmutable());

                    fieldRows.Add(fieldRowEntry);
                }

                // The document type row takes all its field rows as children;
                // GetDocumentTypeConfig later reads them back through CollapsibleChildren.
                var documentTypeRowEntry = FieldRowViewModel.CreateDocumentTypeRow(
                    docType,
                    fieldRows.ToImmutable());

                documentTypeRowViewModels.Add(documentTypeRowEntry);
            }
            return documentTypeRowViewModels;
        }

        /// <summary>
        /// Flattens only three levels. For a document type D with a table T (rows row R, column C)
        /// followed by a field F, the result is D, T, R, C, F.
        /// </summary>
        private static ImmutableArray<FieldRowViewModel> UnfoldViewModelHierarchy(
            List<FieldRowViewModel> documentTypeRowViewModels
        )
        {
            var gridRows = ImmutableArray.CreateBuilder<FieldRowViewModel>();

            foreach (var documentTypeViewModel in documentTypeRowViewModels)
            {
                gridRows.Add(documentTypeViewModel);
                foreach (var fieldViewModel in documentTypeViewModel.Children)
                {
                    gridRows.Add(fieldViewModel);
                    gridRows.AddRange(fieldViewModel.Children);
                }
            }

            return gridRows.ToImmutable();
        }

        /// <summary>
        /// Cancel hands IsDirty and the quit-without-saving text to the factory's dirty-check
        /// command. Save hands over HasErrorsAtAnyLevel, an action to run and the
        /// invalid-expressions message.
        /// </summary>
        private void InitializeCommands(Action onSaveCallback)
        {
            CancelCommandActionContext = new ActionContext(OnCloseConfirmed, () => { });
            CancelCommand = _applicationCommandsFactory
                .CreateDirtyCheckCommand(
                    IsDirty,
                    UiPath_IntelligentOCR_Activities_Design.ConfigureRegexExtractorWizard_QuitWithoutSaving,
                    UiPath_IntelligentOCR_Activities_Design.ConfigureWizard_CancelButtonLabel
                );

            SaveCommand = _applicationCommandsFactory
                .CreateErrorCheckingSaveCommand(
                    HasErrorsAtAnyLevel,
                    () =>
                    {
                        // The close event is raised first and onSaveCallback runs after it.
                        OnCloseConfirmed();
                        onSaveCallback.Invoke();
                    },
                    UiPath_IntelligentOCR_Activities_Design.ConfigureRegexExtractorWizard_SomeExpressionsAreInvalid);
        }

        /// <summary>
        /// Checking the flat GridRows covers document type, field, rows expression and column rows
        /// alike.
        /// </summary>
        private bool HasErrorsAtAnyLevel() => GridRows.Any(g => g.HasErrors);

        private void OnCloseConfirmed() => OnCancelConfirmed?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Rebuilds and serializes the configuration on each call. Typing an expression and then
        /// clearing it again gives the same JSON as the snapshot, so the dialog does not count as
        /// dirty.
        /// </summary>
        private bool IsDirty()
        {
            var serialized = Newtonsoft.Json.JsonConvert.SerializeObject(GetConfiguration());
            return _initialSerializedConfig != serialized;
        }
    }
}
