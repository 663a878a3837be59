/*
 * Drives the keyword editor window. LoadDataFromProviders fills Data from a keyword provider and a
 * taxonomy provider. SaveCommand writes the edited keywords back through the keyword provider and
 * then closes the window, and CancelCommand closes it without saving. CanCloseWindow and
 * AskCloseConfirmation let the window decide whether to ask before closing with unsaved changes.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.TorvaVio.DocumentClassification.Storage;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Dialog;
using static UiPath.TorvaVio.Utils.Check;
using Resources = UiPath.IntelligentOCR.Activities.Design.Properties.UiPath_IntelligentOCR_Activities_Design;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.KeywordEditor
{
    internal class KeywordEditorWindowViewModel : IKeywordEditorWindowViewModel
    {
        private readonly IKeywordProvider _keywordProvider;
        private readonly IFileTaxonomyProvider _taxonomyProvider;
        private readonly IDialogService _dialog;
        private readonly string _dataSourceHint;
        private readonly Action _closeWindowAction;
        private bool _dataSaved;

        public KeywordEditorViewModel Data { get; }
        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }
        /// <summary>
        /// True after a save, or when no group or keyword set has changed since loading.
        /// </summary>
        internal bool CanCloseWindow => _dataSaved || !IsDirty();

        internal KeywordEditorWindowViewModel(
            IKeywordProvider keywordProvider,
            IFileTaxonomyProvider taxonomy,
            IDialogService dialog,
            Action closeWindowAction,
            string dataSourceHint
        )
        {
            NotNull(keywordProvider, nameof(keywordProvider));
            NotNull(taxonomy, nameof(taxonomy));
            NotNull(dialog, nameof(dialog));
            // The hint is inserted into the load error message, so it must not be empty.
            NotEmpty(dataSourceHint, nameof(dataSourceHint));
            NotNull(closeWindowAction, nameof(closeWindowAction));

            _dialog = dialog;
            _keywordProvider = keywordProvider;
            _taxonomyProvider = taxonomy;
            _dataSourceHint = dataSourceHint;
            _dataSaved = false;
            _closeWindowAction = closeWindowAction;

            Data = new KeywordEditorViewModel();

            CancelCommand = SetupCancelCommand();
            SaveCommand = SetupSaveCommand();
        }

        private ICommand SetupSaveCommand()
        {
            return new RelayCommand(
                async _ =>
                {
                    // The window closes only after the save has finished.
                    await SaveDataToProviders();
                    CloseWindow();
                }
            );
        }

        private ICommand SetupCancelCommand()
        {
            return new RelayCommand(
                _ =>
                {
                    CloseWindow();
                }
            );
        }

        internal async Task SaveDataToProviders()
        {
            var exportedData = Data.ExportData();
            await _keywordProvider.SaveKeywords(exportedData);
            // Set only after the provider call completes, so if the save throws, CanCloseWindow
            // still depends on the dirty state.
            _dataSaved = true;
        }

        internal async Task LoadDataFromProviders()
        {
            // Both loads start before either is awaited, so they run at the same time.
            var keywordsTask = _keywordProvider.GetKeywords();
            var taxonomyTask = _taxonomyProvider.LoadDocumentTaxonomyAsync(System.Threading.CancellationToken.None);

            System.Collections.Immutable.ImmutableArray<TorvaVio.DocumentClassification.Learning.KeywordLearning.ClassificationInformation> keywordsData;
            TorvaVio.Data.Taxonomy.DocumentTaxonomy taxonomyData;

            try
            {
                keywordsData = await keywordsTask.ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                // A keyword failure is traced, reported with the data source hint, and closes the
                // window without loading anything into Data.
                var keywordError = Resources.KeywordEditorWindow_KeywordProviderError;
                System.Diagnostics.Trace.TraceError("Failed to load keyword data. Ex:{0}", ex);
                ShowError(keywordError, _dataSourceHint);
                CloseWindow();
                return;
            }

            // Awaited without a catch, so a taxonomy failure reaches the caller of this method.
            taxonomyData = await taxonomyTask;
            Data.LoadData(taxonomyData, keywordsData);
        }

        /// <summary>
        /// Formats the message with the given arguments before showing it, so the resource text
        /// needs matching placeholders.
        /// </summary>
        private void ShowError(string message, params object[] args)
            => _dialog.ShowMessage(string.Format(message, args), null);

        /// <summary>
        /// Centralized access to the dialog
        /// </summary>
        internal bool AskCloseConfirmation()
            => _dialog.ShowYesNo(
                Resources.Warning,
                Resources.ConfigureWizard_ConfirmUnsavedChanges,
                () => { }
            );

        /// <summary>
        /// Delegates to Data, which reports false before any data is loaded.
        /// </summary>
        private bool IsDirty() => Data.IsDirty();

        private void CloseWindow() => _closeWindowAction();
    }
}
