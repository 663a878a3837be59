/*
 * Designer for a scope that holds extractor activities and edits how their results map onto the
 * taxonomy. The constructors chain into the two-argument one, where a null service is replaced by
 * a default built on this designer. That constructor restricts the container to extractor items,
 * starts a taxonomy file watcher and hands the container to the capabilities service. The
 * configure button opens a window with the current extractors and the stored configuration, and
 * its save callback writes the window's result back through the same configuration service.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using UiPath.IntelligentOCR.Activities.Configuration;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors;
using UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings;
using UiPath.IntelligentOCR.Activities.FileSystemWatchers;
using UiPath.IntelligentOCR.Activities.Common;
using UiPath.TorvaVio.WPF;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction
{
    // Interaction logic for DataExtractionScopeDesigner.xaml
    public partial class DataExtractionScopeDesigner
    {
        private readonly IConfigurationService<ExtractorTaxonomyConfiguration> _extractorTaxonomyConfigurationService;

        /// <summary>
        /// Passes null for both services, so both defaults are built.
        /// </summary>
        public DataExtractionScopeDesigner()
            : this(null as IScopeCapabilitiesService)
        { }
        
        internal DataExtractionScopeDesigner(IScopeCapabilitiesService extractorCapabilitiesService)
            : this(null, extractorCapabilitiesService)
        {
        }

        internal DataExtractionScopeDesigner(IConfigurationService<ExtractorTaxonomyConfiguration> extractorTaxonomyConfigurationService)
            : this(extractorTaxonomyConfigurationService, null)
        { 
        }

        internal DataExtractionScopeDesigner(IConfigurationService<ExtractorTaxonomyConfiguration> extractorTaxonomyConfigurationService, IScopeCapabilitiesService extractorCapabilitiesService)
            : base()
        {
            InitializeComponent();
            ExtractorContainer.AllowedItemType = typeof(IExtractorActivity);

            new ValidateWorkflowTaxonomyFileWatcher(this, Dispatcher).StartWatching();

            // The default configuration service is built on this designer, and the default
            // capabilities service below reuses it, so both read one configuration source.
            _extractorTaxonomyConfigurationService = extractorTaxonomyConfigurationService
                ?? new TaxonomyConfigurationService<ExtractorTaxonomyConfiguration>(this);

            // The parameter is reassigned, so Init below runs on either the injected service or
            // the default.
            extractorCapabilitiesService =
                extractorCapabilitiesService
                ?? new ScopeCapabilitiesService<IExtractorActivity, ExtractorTaxonomyConfiguration>(
                    _extractorTaxonomyConfigurationService,
                    initCapabilities: true
                );

            extractorCapabilitiesService.Init(ExtractorContainer);
        }

        /// <summary>
        /// async void is needed for a WPF click handler; an exception is caught here and shown in a
        /// message box.
        /// </summary>
        private async void ConfigureExtraction_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            // Declared before the call so the save lambda can capture it; it is only assigned
            // after CreateAsync returns, so the callback relies on being invoked later, while the
            // dialog is open.
            ConfigureExtractionWindow configWindow = null;
            var extractorTaxonomyConfiguration = _extractorTaxonomyConfigurationService.GetConfiguration();

            // Each model item in the container is wrapped as an extractor proxy and collected into
            // an immutable array before the window sees it.
            var window = await ConfigureExtractionWindow.CreateAsync(
                ExtractorContainer.Items
                    .Select(ExtractorProxy<IExtractorActivity>.FromModelItem)
                    .ToImmutableArray(),
                @"DocumentProcessing\taxonomy.json",
                extractorTaxonomyConfiguration,
                onSaveCallback: () =>
                {
                    _extractorTaxonomyConfigurationService.SetConfiguration(
                        configWindow.GetConfiguration());
                },
                descriptionText: Properties.UiPath_IntelligentOCR_Activities_Design.ConfigureExtractionWizard_HelpText
            );
            configWindow = window;

            // Sizes the window to 0.5 and one third of this designer's size, as proportions passed
            // to the helper.
            WindowUtils.TrySetWindowProportionalToParentSize(configWindow, this, 0.5, 1.0 / 3);

            configWindow?.ShowDialog();
            }
            catch (Exception ex)
            {
                // Any exception from reading the configuration, creating the window or showing it
                // ends here as a message box with only its text.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
