/*
 * Builds the dialog that maps taxonomy fields to document extractors, with one grid column per
 * extractor. The constructor is private. CreateAsync checks its arguments, creates the view model
 * over a file-based taxonomy provider and awaits its initialization. Only then does it construct
 * the window. The constructor lays out the columns from that initialized view model and makes the
 * view model the DataContext, and GetConfiguration reads the edited result back from the same
 * instance.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;
using System.Windows.Markup;
using System.Collections.Immutable;
using UiPath.TorvaVio.Utils;

using UiPath.TorvaVio.WPF.Dialog;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;

using UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.Templates;
using ConfigureExtractionWindowViewModel = UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels.ExtractionConfigViewModel;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors
{
    public partial class ConfigureExtractionWindow
    {
        public string DescriptionText { get; private set; }
        private readonly ConfigureExtractionWindowViewModel _extractorViewModel;

        private ConfigureExtractionWindow(ImmutableArray<IExtractorProxy> extractors, ConfigureExtractionWindowViewModel extractorViewModel, string descriptionText)
        {
            InitializeComponent();
            _extractorViewModel = extractorViewModel;
            this.InitializeView(extractors, this._extractorViewModel);
            this.DataContext = this._extractorViewModel;
            
            this.DescriptionText = descriptionText;
        }


        /// <summary>
        /// Delegates to the view model, so the result reflects whatever edits the bound grid made
        /// to that instance.
        /// </summary>
        internal ExtractorTaxonomyConfiguration GetConfiguration() => this._extractorViewModel.GetConfiguration();
        /// <summary>
        /// Rejects an empty extractor list, an empty taxonomy path and a null configuration before
        /// doing any work; the two flags pass through unchanged to the view model.
        /// </summary>
        internal static async Task<ConfigureExtractionWindow> CreateAsync(ImmutableArray<IExtractorProxy> extractors,
            string taxonomyPath,
            ExtractorTaxonomyConfiguration configuration,
            Action onSaveCallback,
            string descriptionText,
            bool showConfidenceSetting = true,
            bool supportsDuplicatedAliases = false)
        {
            Check.NotEmpty(extractors, nameof(extractors));
            Check.NotEmpty(taxonomyPath, nameof(taxonomyPath));
            Check.NotNull(configuration, nameof(configuration));
            
            var mainViewModel = new ConfigureExtractionWindowViewModel(new ThemedDialogService(null), extractors, configuration, onSaveCallback, showConfidenceSetting, supportsDuplicatedAliases);

            var taxonomyProvider = new FileTaxonomyProvider(taxonomyPath);
            // Awaited before the window exists, because the constructor immediately reads
            // ExtractorHeaderViewModels by extractor id to build the column headers.
            await mainViewModel.Initialize(taxonomyProvider);

            return new ConfigureExtractionWindow(extractors, mainViewModel, descriptionText);
        }

        private void InitializeView(ImmutableArray<IExtractorProxy> extractors, ConfigureExtractionWindowViewModel mainViewModel)
        {
            // Converting "*" yields a star width, so all extractor columns share the grid's free
            // width equally; the MinWidth of 175 below keeps them from shrinking past that when
            // many extractors are shown.
            var converter = new DataGridLengthConverter();
            var width = (DataGridLength)converter.ConvertFromString("*");

            // One column is created for each extractor
            foreach (var extractorId in extractors.Select(c => c.Id))
            {
                DataGridTemplateColumn tc = new DataGridTemplateColumn();
                tc.Header = new DataGridColumnHeader
                {
                    Content = mainViewModel.ExtractorHeaderViewModels[extractorId],
                    ContentTemplate = (DataTemplate)Resources["ExtractorColumnHeaderTemplate"]
                };

                // Whole column cell template is created in code to be able to use Binding paths to fill the ExtractorTaxonomyMapping
                tc.CellTemplate = ConfigureExtractionDynamicTemplates.CreateFieldCellTemplate(extractorId);
                tc.Width = width;
                tc.MinWidth = 175;
                this.ExtractorDataGrid.Columns.Add(tc);
            }
        }
    }
}
