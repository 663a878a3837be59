/*
 * Builds the template manager window and assembles its services once the window has loaded. The
 * constructors validate the taxonomy path, template storage and engine filter, and the shorter one
 * supplies a new ScrapeEngineFilter. All service creation is deferred to the Loaded event.
 * InitializeContext wires one taxonomy provider and one template storage into the template info,
 * processing, import and export services. It also shares the engine filter between the window
 * service and the processing service, then sets the created TemplateManagerViewModel as
 * DataContext.
 */
using System.CodeDom.Compiler;
using System.Windows;
using UiPath.TorvaVio.PositionBasedExtraction.Storage;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services.ImportExport;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.ViewModels;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF.Dialog;

using System;
using System.Windows.Markup;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Views
{
    /// <summary>
    /// Interaction logic for TemplateManagerWindow.xaml
    /// </summary>
    internal partial class TemplateManagerWindow : Window
    {
        public TemplateManagerWindow(string taxonomyPath, IFormTemplatesStorage templateStorage, bool isSignatureFeatureEnabled, bool isHandwritingFeatureEnabled)
            : this(taxonomyPath, templateStorage, new ScrapeEngineFilter(), isSignatureFeatureEnabled, isHandwritingFeatureEnabled)
        {
        }

        public TemplateManagerWindow(string taxonomyPath, IFormTemplatesStorage templateStorage, IScrapeEngineFilter scrapeEngineFilter, bool isSignatureFeatureEnabled, bool isHandwritingFeatureEnabled)
        {
            Check.NotNull(templateStorage, nameof(templateStorage));
            Check.NotEmpty(taxonomyPath, nameof(taxonomyPath));
            Check.NotNull(scrapeEngineFilter, nameof(scrapeEngineFilter));

            InitializeComponent();
            // DataContext is assigned only after Loaded fires and the asynchronous view model
            // creation completes, so bindings have no view model before then.
            Loaded += (sender, args) => InitializeContext(taxonomyPath, templateStorage, scrapeEngineFilter, isSignatureFeatureEnabled, isHandwritingFeatureEnabled);
        }

        private async void InitializeContext(string taxonomyPath, IFormTemplatesStorage templateStorage, IScrapeEngineFilter scrapeEngineFilter, bool isSignatureFeatureEnabled, bool isHandwritingFeatureEnabled)
        {
            var dialogService = new ThemedDialogService(null);
            var taxonomyProvider = new FileTaxonomyProvider(taxonomyPath);
            var templateInfoProvider = new TemplateInfoProvider(templateStorage, taxonomyProvider);

            // The same filter instance reaches the window service here and the processing service
            // below, so both resolve engines by name through one filter.
            var windowService = new TemplateManagerWindowService(this, scrapeEngineFilter);
            var validationStationService = new ValidationStationWrapperService(dialogService);
            var processingService = new TemplateProcessingService(
                templateStorage,
                taxonomyProvider,
                dialogService,
                validationStationService, scrapeEngineFilter);
            var importService = new ImportService(templateStorage, taxonomyProvider);
            var exportService = new ExportService(templateStorage, taxonomyProvider);
            // The two feature flags pass straight through to the view model; the await resumes on
            // the window's UI thread, where DataContext is set.
            var viewModel = await TemplateManagerViewModel.Create(templateInfoProvider, windowService, processingService, dialogService, importService,
                exportService, templateStorage, isSignatureFeatureEnabled, isHandwritingFeatureEnabled);
            DataContext = viewModel;
        }
    }
}
