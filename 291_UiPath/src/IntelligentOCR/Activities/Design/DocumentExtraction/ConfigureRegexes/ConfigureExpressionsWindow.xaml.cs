/*
 * Hosts the dialog for editing the regular-expression extraction configuration of each document
 * type. The static async Create checks its inputs, builds a themed dialog service and a file-based
 * taxonomy provider from the taxonomy path, and awaits the view model before constructing the
 * window around it. GetConfiguration passes through to that view model, so a save callback can
 * read the edits back through the window. The grid's selection handler keeps each row's IsSelected
 * flag in step with the single selected row.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.ViewModels;
using UiPath.IntelligentOCR.Activities.Utils;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.WPF.Dialog;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes
{
    public partial class ConfigureExpressionsWindow : Window
    {
        private readonly ConfigureExpressionViewModel _extractorViewModel;

        /// <summary>
        /// Private, so the window can only be built through Create, which first awaits the view
        /// model it needs.
        /// </summary>
        private ConfigureExpressionsWindow(ConfigureExpressionViewModel extractorViewModel)
            : base()
        {
            TorvaVio.Utils.Check.NotNull(extractorViewModel, nameof(extractorViewModel));

            _extractorViewModel = extractorViewModel;
            // The DataContext is set before InitializeComponent, so the XAML bindings see the view
            // model from the start.
            DataContext = extractorViewModel;
            InitializeComponent();
        }

        internal static async Task<ConfigureExpressionsWindow> Create(Action onSaveCallback, string taxonomyPath,
                                               DataExtraction.Regex.Configuration.DocumentTypeExpressionConfiguration[] configuration, bool isConfigBindedToAVariable)
        {
            TorvaVio.Utils.Check.NotNull(onSaveCallback, nameof(onSaveCallback));
            TorvaVio.Utils.Check.NotEmpty(taxonomyPath, nameof(taxonomyPath));
            TorvaVio.Utils.Check.NotNull(configuration, nameof(configuration));

            var dialogService = new ThemedDialogService();
            var fileTaxonomyProvider = new FileTaxonomyProvider(taxonomyPath);
            // The view model is fully created, including its async work, before the window exists;
            // the save callback is handed to it unchanged.
            return new ConfigureExpressionsWindow(
                    await ConfigureExpressionViewModel.Create(dialogService, fileTaxonomyProvider, configuration,
                            isConfigBindedToAVariable, onSaveCallback));
        }

        internal DataExtraction.Regex.Configuration.DocumentTypeExpressionConfiguration[] GetConfiguration()
        {
            return _extractorViewModel.GetConfiguration();
        }

        private void ExtractorDataGrid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clears every row first and then marks only the selected one; if nothing is selected,
            // all rows end up unselected. The cast assumes every grid item is a FieldRowViewModel.
            foreach (var item in ExtractorDataGrid.Items)
                ((FieldRowViewModel)item).IsSelected = false;

            if (ExtractorDataGrid.SelectedItem is FieldRowViewModel selectedRow)
                selectedRow.IsSelected = true;
        }
    }
}
