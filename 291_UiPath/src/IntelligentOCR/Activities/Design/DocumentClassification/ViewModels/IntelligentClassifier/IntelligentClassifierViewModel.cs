/*
 * Backs the window that shows and edits the keyword vectors a classifier has learned for each
 * document type. It loads the vectors and the document taxonomy from two providers and pairs them
 * by document type id into a sorted list of DocumentTypeViewModel items. Save writes the vectors
 * and any pending taxonomy back to the providers, and cancel checks for unsaved changes first.
 * Import reads a zip archive, lets the user pick vectors, then rebuilds the list and marks the
 * affected items dirty. Export writes the selected items' vectors and taxonomy entries to a zip.
 * LoadDataFromProviders has to fill DocumentTypes before the commands have data to work on.
 */
namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.IntelligentClassifier
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;

    using Newtonsoft.Json;

    using UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning;
    using UiPath.TorvaVio.DocumentClassification.Storage;
    using UiPath.TorvaVio.Data.Taxonomy;
    using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
    using UiPath.TorvaVio.WPF;
    using UiPath.TorvaVio.WPF.Behaviors;
    using UiPath.TorvaVio.WPF.Dialog;
    using UiPath.TorvaVio.WPF.ViewModels;
    using UiPath.TorvaVio.Data.Utils;

    using Resources = UiPath.IntelligentOCR.Activities.Design.Properties.UiPath_IntelligentOCR_Activities_Design;

    /// <summary>
    /// Cancel confirmation reaches the owner through CancelCommandActionContext, which raises
    /// OnCancelConfirmed.
    /// </summary>
    internal class IntelligentClassifierViewModel : ViewModelBase, ICancelConfirmation
    {
        /// <summary>
        /// Entry name for the taxonomy inside the archive; Export and GetInfoFromArchive both use
        /// it, so the two sides stay in step.
        /// </summary>
        public const string ExportedTaxonomyFileName = "taxonomy.json";

        public const string ExportedWordVectorFileName = "wordVectors.json";

        /// <summary>
        /// Used in the import file filter; the export filter writes "*.zip" directly.
        /// </summary>
        public const string ExportedArchiveExtension = "zip";

        private readonly Window _window;
        private readonly IKeywordVectorProvider _provider;
        private readonly IFileTaxonomyProvider _taxonomyProvider;
        private readonly string _dataSourceHint;
        private readonly IDialogService _dialog;
        private readonly Action<DocumentTypeViewModel> _trainDoctypeAction;

        private bool _isLoading;
        /// <summary>
        /// Taxonomy built by an import and not yet saved; while it is non-null IsDirty is true, and
        /// TryWriteChangesToProvider writes it and then clears it.
        /// </summary>
        private DocumentTaxonomy _taxonomyToSave;

        /// <summary>
        /// Starts as an empty collection so IsDirty and IsAnyDocumentTypeSelected can be read
        /// before loading finishes.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<DocumentTypeViewModel> _documentTypes = new System.Collections.ObjectModel.ObservableCollection<DocumentTypeViewModel>();

        /// <summary>
        /// Design-time constructor.
        /// </summary>
        internal IntelligentClassifierViewModel()
        {
            // Providers, dialog service, window and commands all stay unset here, so none of the
            // data or command paths can run on an instance built this way.
            this._provider = null;
            this._taxonomyProvider = null;
            this._dataSourceHint = null;
        }

        /// <summary>
        /// Constructor to be used with the view.
        /// </summary>
        /// <param name="window">The <see cref="System.Windows.Window"/> the view model is attached to.</param>
        /// <param name="provider">Provider implementation for obtaining the vector data.</param>
        /// <param name="taxonomyProvider">Provider implementation for obtaining the taxonomy data.</param>
        /// <param name="dialogService">Dialog service providing feedback to the user.</param>
        /// <param name="dataSourceHint">Hint about the data source for showing info to the user.</param>
        /// <param name="trainDoctypeAction">Action to take when a document type is selected for going to training.</param>
        public IntelligentClassifierViewModel(Window window, IKeywordVectorProvider provider, IFileTaxonomyProvider taxonomyProvider, IDialogService dialogService, string dataSourceHint, Action<DocumentTypeViewModel> trainDoctypeAction)
        {
            this._window = window;
            this._provider = provider;
            this._taxonomyProvider = taxonomyProvider;
            this._dataSourceHint = dataSourceHint;
            this._dialog = dialogService;
            this._trainDoctypeAction = trainDoctypeAction;

            this.ImportCommand = new RelayCommand(this.ExecuteImportCommand);
            this.ExportCommand = new RelayCommand(this.ExecuteExportCommand);

            var commandFactory = new ApplicationCommandsFactory(dialogService);
            // The error check always returns false; the save action writes the data and then
            // closes the window.
            this.SaveCommand = commandFactory.CreateErrorCheckingSaveCommand(
                                   () => false,
                                   () => this.SaveChanges(true),
                                   Resources.ConfigureWizard_CannotSaveWithErrors);
            // IsDirty is the dirty check, so both item edits and a pending imported taxonomy count
            // as unsaved changes.
            this.CancelCommand = commandFactory.CreateDirtyCheckCommand(
                                   () => this.IsDirty,
                                   Resources.ConfigureWizard_ConfirmUnsavedChanges,
                                   Resources.Warning);

            // The first action raises OnCancelConfirmed; the second does nothing.
            this.CancelCommandActionContext = new ActionContext(this.OnCloseConfirmed, () => { });
        }

        public event EventHandler OnCancelConfirmed;

        public System.Collections.ObjectModel.ObservableCollection<DocumentTypeViewModel> DocumentTypes
        {
            get
            {
                return _documentTypes;
            }
            set
            {
                _documentTypes = value;
                // FinishLoading assigns a fresh collection each time, so this notification is what
                // makes the view rebind to the new items.
                base.OnPropertyChanged("DocumentTypes");
            }
        }

        public bool IsLoading
        {
            get
            {
                return this._isLoading;
            }

            internal set
            {
                this._isLoading = value;
                this.OnPropertyChanged(nameof(this.IsLoading));
            }
        }

        /// <summary>
        /// Computed on every read; each item's select callback, set up in FinishLoading, raises the
        /// change notification for it.
        /// </summary>
        public bool IsAnyDocumentTypeSelected => this.DocumentTypes.Any(dt => dt.Selected);

        public System.Windows.Input.ICommand SaveCommand { get; }

        public RelayCommand CancelCommand { get; }

        public ActionContext CancelCommandActionContext { get; }

        public RelayCommand ImportCommand { get; }

        public RelayCommand ExportCommand { get; }

        private bool IsDirty => this.DocumentTypes.Any(docType => docType.IsDirty) || this._taxonomyToSave != null;

        /// <summary>
        /// Both provider calls start before either is awaited, so the two loads run at the same
        /// time. ConfigureAwait(true) brings FinishLoading back onto the captured context before it
        /// replaces the bound collection.
        /// </summary>
        public async Task LoadDataFromProviders()
        {
            try
            {
                var keywordVectorCollTask = this._provider.GetKeywordVectors()
                                            .ConfigureAwait(true);
                var taxonomyTask = this._taxonomyProvider.LoadDocumentTaxonomyAsync(System.Threading.CancellationToken.None)
                                   .ConfigureAwait(true);

                var keywordVectors = await keywordVectorCollTask;
                var taxonomy = await taxonomyTask;

                this.FinishLoading(keywordVectors, taxonomy);
            }
            catch (Exception e)
            {
                // The resource text is a format string, and ShowError fills its placeholder with
                // _dataSourceHint. The window is then closed because it has no data to show.
                var message = Resources.KeywordEditorWindow_KeywordProviderError;
                Trace.TraceError("Failed to load vector keyword data. Ex:{0}", e);
                this.ShowError(message, this._dataSourceHint);

                this._window?.Close();
            }
        }

        /// <summary>
        /// Item changes are committed only after the providers accept the write. Export passes
        /// false so it can continue with the window open. Failures after a successful write are
        /// only traced.
        /// </summary>
        private async Task SaveChanges(bool closeWindow)
        {
            if (await this.TryWriteChangesToProvider())
            {
                try
                {
                    this.CommitChangesToViewModel();

                    if (closeWindow)
                    {
                        this._window?.Close();
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceError("Post saving actions failed: {0}", e);
                }
            }
        }

        /// <summary>
        /// The taxonomy is saved and cleared before the vectors are saved. If the vector save then
        /// throws, the taxonomy stays written and IsDirty depends only on the items. The vectors of
        /// every item with non-null data are saved, whether or not that item is dirty.
        /// </summary>
        private async Task<bool> TryWriteChangesToProvider()
        {
            try
            {
                if (this._taxonomyToSave != null)
                {
                    this._taxonomyProvider.SaveTaxonomy(this._taxonomyToSave);
                    this._taxonomyToSave = null;
                }

                var vectorArray = this.DocumentTypes.Select(doctype => doctype.CurrentKeywordVectorData).Where(vector => vector != null).ToImmutableArray();

                await this._provider.SaveKeywordVectors(vectorArray).ConfigureAwait(true);

                return true;
            }
            catch (Exception e)
            {
                Trace.TraceError("Saving failed: {0}", e);
                // Returning false makes SaveChanges skip the commit and the window close.
                this._dialog.ShowMessage(Resources.IntelligentClassifierWindow_SavingFailedDataLost);
                return false;
            }
        }

        private void CommitChangesToViewModel()
        {
            foreach (var doctype in this.DocumentTypes)
            {
                doctype.CommitChanges();
            }
        }

        private void OnCloseConfirmed()
        {
            this.OnCancelConfirmed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Items are ordered by display name using invariant culture, ignoring case. With exactly
        /// one item, that item is expanded. Otherwise an item is expanded only when exactly one
        /// item has been trained. For example, three items with one trained expands that one, while
        /// three items with two trained changes none.
        /// </summary>
        private void FinishLoading(ImmutableArray<AggregateDocumentKeywordVector> keywordVectors, DocumentTaxonomy taxonomy)
        {
            // The select callback lets IsAnyDocumentTypeSelected update whenever an item's
            // selection changes.
            var docTypeVms = this.CreateDocumentViewModels(keywordVectors, taxonomy, this._trainDoctypeAction, () => this.OnPropertyChanged(nameof(this.IsAnyDocumentTypeSelected)))
                             .OrderBy(view => view.DocumentDisplayName, StringComparer.InvariantCultureIgnoreCase).ToList();

            if (docTypeVms.Count == 1)
            {
                docTypeVms[0].IsViewCollapsed = false;
            }
            else if (docTypeVms.Count(model => model.HasBeenTrained) == 1)
            {
                docTypeVms.First(model => model.HasBeenTrained).IsViewCollapsed = false;
            }


            this.DocumentTypes = new System.Collections.ObjectModel.ObservableCollection<DocumentTypeViewModel>(docTypeVms);

            this.IsLoading = false;
        }

        private IEnumerable<DocumentTypeViewModel> CreateDocumentViewModels(ImmutableArray<AggregateDocumentKeywordVector> keywordVectors, DocumentTaxonomy taxonomy, Action<DocumentTypeViewModel> trainAction, Action selectAction)
        {
            return MergeOnDocumentTypeId(keywordVectors, taxonomy).Select(item =>
            {
                var doctype = item.Doctype;
                var vector = item.Vector;

                return new DocumentTypeViewModel(doctype, vector, trainAction, selectAction);
            });
        }

        /// <summary>
        /// First creates one entry per taxonomy document type, in taxonomy order. Each vector is
        /// then attached to the first entry whose id matches ignoring case, or appended as a
        /// vector-only entry. For example, taxonomy {A, B} and vectors {b, C} give [A without
        /// vector, B with b, C with no document type]. A later vector with the same id overwrites
        /// an earlier one on that entry.
        /// </summary>
        private static List<MergedDataItem> MergeOnDocumentTypeId(ImmutableArray<AggregateDocumentKeywordVector> keywordVectors, DocumentTaxonomy taxonomy)
        {
            var result = taxonomy.DocumentTypes.Select(doctype => new MergedDataItem { Doctype = doctype }).ToList();

            foreach (var vector in keywordVectors)
            {
                // The null check is needed because vector-only entries appended by earlier
                // iterations are in the same list.
                var found = result.Find(m => m.Doctype != null && m.Doctype.DocumentTypeId.Equals(vector.VectorId, StringComparison.OrdinalIgnoreCase));

                if (found == null)
                {
                    result.Add(new MergedDataItem { Vector = vector });
                }
                else
                {
                    found.Vector = vector;
                }
            }

            return result;
        }

        private async Task ExecuteImportCommand()
        {
            // An empty name means the dialog was cancelled.
            var archiveFileName = this.AskUserForImportArchiveFile();
            if (string.IsNullOrEmpty(archiveFileName))
            {
                return;
            }

            try
            {
                // The base taxonomy is read again from the provider, so a new import builds on the
                // saved taxonomy and replaces any earlier pending _taxonomyToSave.
                var originalTaxonomy = await this._taxonomyProvider.LoadDocumentTaxonomyAsync(CancellationToken.None).ConfigureAwait(true);
                try
                {
                    // FileNotFoundException derives from IOException, so it must be caught first
                    // to report a corrupt package instead of an access error.
                    var (taxonomyInArchive, vectorsInArchive) = await GetInfoFromArchive(archiveFileName).ConfigureAwait(true);

                    var validationErrors = GetArchiveValidationErrors(taxonomyInArchive, vectorsInArchive);
                    if (!string.IsNullOrEmpty(validationErrors))
                    {
                        Trace.TraceError(validationErrors);
                        this._dialog.ShowMessage(Resources.IntelligentClassifierWindow_ImportPackageCorrup);
                        return;
                    }

                    var vectorsToImport = AskUserForVectorsToImport(vectorsInArchive, taxonomyInArchive, originalTaxonomy);

                    // A null or empty selection means the user closed the dialog or chose nothing,
                    // and nothing changes.
                    if (vectorsToImport is null || !vectorsToImport.Any())
                    {
                        return;
                    }

                    // Only the document types of the chosen vectors that the base taxonomy lacks
                    // are added; the result waits as pending until a save.
                    this._taxonomyToSave = AddDocumentTypesToTaxonomy(originalTaxonomy, taxonomyInArchive, vectorsToImport);

                    // Union puts the imported vectors first, then each current item's non-null
                    // vector, and drops duplicates using the vector type's own equality.
                    var mergedVectors = GetMergedVectors(vectorsToImport);

                    // FinishLoading creates new item instances, so the dirty marks are applied
                    // afterwards to those new instances.
                    this.FinishLoading(mergedVectors, this._taxonomyToSave);
                    this.MarkImportedVectorsAsDirty(vectorsToImport);
                }
                catch (FileNotFoundException e)
                {
                    Trace.TraceError("File not found in import archive: " + e.FileName);
                    this._dialog.ShowMessage(Resources.IntelligentClassifierWindow_ImportPackageCorrup);
                }
                catch (IOException e)
                {
                    Trace.TraceError($"There was an error accessing the import archive: {e}");
                    this._dialog.ShowMessage(Resources.CannotAccessSelectedFileError);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError($"Error performing import: {e}");
                this._dialog.ShowMessage(Resources.IntelligentClassifierWindow_ImportError);
            }
        }

        /// <summary>
        /// If the model is dirty, the user is offered a save first, and the window stays open. Only
        /// selected items that have vector data are exported. If there are none, the method returns
        /// without any message.
        /// </summary>
        private async Task ExecuteExportCommand()
        {
            if (this.IsDirty && this._dialog.ShowYesNo(Resources.ConfigureClassificationWizard_AutomaticSaveTitle, Resources.ConfigureClassificationWizard_AutomaticSaveMessage, () => { }))
            {
                await this.SaveChanges(false);
            }


            var documentTypeIdsToExport = this._documentTypes.Where(dt => dt.Selected).Where(dt => dt.CurrentKeywordVectorData != null)
                                          .Select(dt => dt.DocumentTypeId).ToArray();

            if (!documentTypeIdsToExport.Any())
            {
                return;
            }

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = Resources.ConfigureClassificationWizard_LearningArchiveTitle + "|*.zip",
                Title = Resources.ConfigureClassificationWizard_ExportLearningDialogTitle
            };

            // ShowDialog returns bool?, so "!= true" covers both false and null.
            if (saveFileDialog.ShowDialog() != true || string.IsNullOrEmpty(saveFileDialog.FileName))
            {
                return;
            }

            try
            {
                // The taxonomy comes from the provider, so an unsaved imported taxonomy is not
                // used here.
                var taxonomy = await this._taxonomyProvider.LoadDocumentTaxonomyAsync(System.Threading.CancellationToken.None).ConfigureAwait(true);

                try
                {
                    var exportedItems = await this.Export(saveFileDialog.FileName, documentTypeIdsToExport, taxonomy);
                    this._dialog.ShowMessage(string.Format(Resources.ConfigureClassificationWizard_ExportSuccessful, exportedItems));
                }
                catch (IOException e)
                {
                    Trace.TraceError($"There was an error accessing the export archive: {e}");
                    this._dialog.ShowMessage(Resources.CannotAccessSelectedFileError);
                }

                // The window closes after a successful export and after an archive access error,
                // but not when another exception is caught below.
                this._window?.Close();
            }
            catch (Exception e)
            {
                Trace.TraceError($"There was an error exporting the learning file: {e}");
                this._dialog.ShowMessage(Resources.ConfigureClassificationWizard_ExportFailed);
            }
        }

        /// <summary>
        /// Keeps non-null vectors whose id is in the selection (case-sensitive Contains) and exists
        /// in the taxonomy (ignoring case). Returns the number written. Zero returns early without
        /// creating the archive. For example, selected {A, B} with only A in the taxonomy writes
        /// one vector, while WriteTaxonomy still receives both ids.
        /// </summary>
        private async Task<int> Export(string exportFilePath, string[] documentTypeIdsToExport, DocumentTaxonomy taxonomy)
        {
            var vectorsToExport = this._documentTypes.Select(dt => dt.CurrentKeywordVectorData).WhereNotNull()
                                  .Where(vector => documentTypeIdsToExport.Contains(vector.VectorId)).Where(vector => taxonomy.DocumentTypes.Any(docType => docType.DocumentTypeId.Equals(vector.VectorId, StringComparison.OrdinalIgnoreCase)))
                                  .ToArray();

            if (vectorsToExport.Length == 0)
            {
                return 0;
            }

            using (var archiveSession = new ArchiveSession(exportFilePath, ZipArchiveMode.Create))
            {
                await archiveSession.WriteTaxonomy(ExportedTaxonomyFileName, taxonomy, documentTypeIdsToExport).ConfigureAwait(false);
                await archiveSession.WriteTextFile(ExportedWordVectorFileName, JsonConvert.SerializeObject(vectorsToExport)).ConfigureAwait(false);
            }

            return vectorsToExport.Length;
        }

        /// <summary>
        /// FileName is returned whatever the dialog result; after a cancel it is empty, which the
        /// caller checks.
        /// </summary>
        private string AskUserForImportArchiveFile()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = $"{Resources.ConfigureClassificationWizard_LearningArchiveTitle}|*.{ExportedArchiveExtension}",
                Title = Resources.ConfigureClassificationWizard_ImportLearningDialogTitle
            };

            openFileDialog.ShowDialog();

            return openFileDialog.FileName;
        }

        /// <summary>
        /// Both entries are read in one session opened for reading and disposed before returning.
        /// </summary>
        private static async Task<(DocumentTaxonomy, AggregateDocumentKeywordVector[])> GetInfoFromArchive(string archiveFilePath)
        {
            using (var archiveSession = new ArchiveSession(archiveFilePath, ZipArchiveMode.Read))
            {
                var importTaxonomy = await archiveSession.GetTaxonomy(ExportedTaxonomyFileName).ConfigureAwait(false);
                var importedVectors = JsonConvert.DeserializeObject<AggregateDocumentKeywordVector[]>(await archiveSession.GetFileContent(ExportedWordVectorFileName).ConfigureAwait(false));
                return (importTaxonomy, importedVectors);
            }
        }

        /// <summary>
        /// Returns null when the archive is consistent, otherwise a message for the trace log.
        /// Every vector id must name a document type in the archive taxonomy, and ids must be
        /// distinct. Distinct compares case-sensitively, so "a" and "A" pass this check.
        /// </summary>
        private static string GetArchiveValidationErrors(DocumentTaxonomy taxonomyInArchive, AggregateDocumentKeywordVector[] vectorsInArchive)
        {
            if (vectorsInArchive.Any(vector => taxonomyInArchive.FindDocumentType(vector.VectorId) == null))
            {
                return "Not all document types to import are present in the import taxonomy";
            }

            if (vectorsInArchive.Select(vector => vector.VectorId).Distinct().Count() != vectorsInArchive.Length)
            {
                return "Multiple vectors with the same id found in archive";
            }

            return null;
        }

        private AggregateDocumentKeywordVector[] AskUserForVectorsToImport(AggregateDocumentKeywordVector[] vectorsInArchive, DocumentTaxonomy taxonomyInArchive, DocumentTaxonomy originalTaxonomy)
        {
            // Temporary items with no-op train and select callbacks are built only for display in
            // the selection dialog.
            var modelsToImport = CreateDocumentViewModels(vectorsInArchive.ToImmutableArray(), taxonomyInArchive, _ => { }, () => { }).ToArray();

            foreach (var model in modelsToImport)
            {
                model.WarningText = this.GetWarningMessageForImportWordVector(model.DocumentTypeId, originalTaxonomy);
            }

            SelectWordVectorsToImportWindow importWindow = new SelectWordVectorsToImportWindow { Owner = this._window, };
            var importViewModel = new SelectWordVectorsToImportViewModel(modelsToImport, importWindow.Close);
            importWindow.DataContext = importViewModel;
            // The dialog is modal and owned by this window, and the selection is read after it
            // closes.
            importWindow.ShowDialog();

            return importViewModel.SelectedWordVectors;
        }

        private ImmutableArray<AggregateDocumentKeywordVector> GetMergedVectors(AggregateDocumentKeywordVector[] vectorsToImport)
        {
            return
                vectorsToImport
                    .Union(
                        this._documentTypes.Select(docTypeVm => docTypeVm.CurrentKeywordVectorData).WhereNotNull())
                    .ToImmutableArray();
        }

        private static DocumentTaxonomy AddDocumentTypesToTaxonomy(DocumentTaxonomy originalTaxonomy, DocumentTaxonomy taxonomyInArchive, AggregateDocumentKeywordVector[] vectorsToImport)
        {
            // FindDocumentType on the archive taxonomy does not return null here, because
            // validation already required every vector id to exist in it. For example, with
            // importing {A, C} and original {A}, only C is added.
            var docTypesToAdd = vectorsToImport.Select(vector => taxonomyInArchive.FindDocumentType(vector.VectorId)).Where(docType => originalTaxonomy.FindDocumentType(docType.DocumentTypeId) == null).ToArray();


            return originalTaxonomy.AddDocumentTypesToTaxonomy(docTypesToAdd);
        }

        private void MarkImportedVectorsAsDirty(IEnumerable<AggregateDocumentKeywordVector> importedVectors)
        {
            var importedIds = importedVectors.Select(vector => vector.VectorId).ToArray();

            // Ids are compared ignoring case, matching how MergeOnDocumentTypeId pairs vectors
            // with document types.
            foreach (var docTypeVm in this._documentTypes.Where(docTypeVm => importedIds.Contains(docTypeVm.DocumentTypeId, StringComparer.OrdinalIgnoreCase)))
            {
                docTypeVm.IsDirty = true;
            }
        }

        private string GetWarningMessageForImportWordVector(string documentTypeId, DocumentTaxonomy originalTaxonomy)
        {
            // Vectors that are null or empty do not count as existing learning, so importing over
            // them gives no overwrite warning.
            var vectors = this._documentTypes.Select(docType => docType.CurrentKeywordVectorData).Where(vector => vector != null && !vector.IsEmpty());

            // If no current vector has this id and the original taxonomy lacks it, the user is
            // warned that a type will be added. If the type exists but has no vector, there is no
            // warning (null). If a non-empty vector exists, the user is warned it will be
            // overwritten.
            if (!vectors.Any(vector => string.Equals(vector.VectorId, documentTypeId, StringComparison.OrdinalIgnoreCase)))
            {
                return originalTaxonomy.FindDocumentType(documentTypeId) == null ? Resources.IntelligentClassifierWindow_DocTypeAddWarning : null;
            }

            return Resources.IntelligentClassifierWindow_OverwriteWarning;
        }

        private void ShowError(string message, params object[] args) => this._dialog.ShowMessage(string.Format(message, args));

        /// <summary>
        /// Either field can be null: Doctype for a vector with no taxonomy entry, Vector for a
        /// document type with no learned data.
        /// </summary>
        private class MergedDataItem
        {
            internal DocumentType Doctype;

            internal AggregateDocumentKeywordVector Vector;
        }
    }
}
