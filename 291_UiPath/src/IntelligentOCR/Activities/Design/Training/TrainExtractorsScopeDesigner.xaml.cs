/*
 * Designer for a scope holding trainable extractor activities, structured like the classifier
 * scope but with injectable services. The public constructor passes nulls, so default services are
 * built. These are a taxonomy configuration service bound to this designer and a capabilities
 * service over it. Construction also starts a taxonomy file watcher that uses this designer's
 * dispatcher. The configure button takes the configuration from the service and opens a modal
 * extraction window over the contained extractors. It writes changes back through the service from
 * the save callback.
 */
using System.Activities.Presentation;
using System.Collections.Immutable;
using System.Linq;
using System.Windows;
using UiPath.IntelligentOCR.Activities.Common;
using UiPath.IntelligentOCR.Activities.Configuration;
using UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors;
using UiPath.IntelligentOCR.Activities.Design.Properties;
using UiPath.IntelligentOCR.Activities.FileSystemWatchers;
using UiPath.TorvaVio.WPF;

namespace UiPath.IntelligentOCR.Activities.Design.Training
{
    public partial class TrainExtractorsScopeDesigner : ActivityDesigner
    {
        private readonly IConfigurationService<ExtractorTaxonomyConfiguration> _extractorTaxonomyConfigurationService;

        /// <summary>
        /// Parameterless constructor that falls back to both default services.
        /// </summary>
        public TrainExtractorsScopeDesigner()
            : this(null, null)
        {
        }

        /// <summary>
        /// Either argument may be null; each null is replaced by its default service.
        /// </summary>
        internal TrainExtractorsScopeDesigner(IConfigurationService<ExtractorTaxonomyConfiguration> configurationService,
                                              IScopeCapabilitiesService extractorCapabilitiesService)
        {
            InitializeComponent();

            TrainingScopeControl.TrainableContainer.AllowedItemType =
                typeof(DocumentProcessing.Contracts.Training.ITrainableExtractorActivity);

            // The watcher is given this designer and its Dispatcher and starts watching before the
            // services are set up.
            ValidateWorkflowFileWatcher fileWatcher = new ValidateWorkflowTaxonomyFileWatcher(this, Dispatcher);
            fileWatcher.StartWatching();

            _extractorTaxonomyConfigurationService = configurationService ??
                                                     new TaxonomyConfigurationService<ExtractorTaxonomyConfiguration>(this);

            // The default capabilities service wraps whichever configuration service was chosen
            // above, so that assignment must come first.
            var capabilitiesService = extractorCapabilitiesService ??
                                      new ScopeCapabilitiesService<DocumentProcessing.Contracts.Training.ITrainableExtractorActivity,
                                          ExtractorTaxonomyConfiguration>(_extractorTaxonomyConfigurationService, true);
            capabilitiesService.Init(TrainingScopeControl.TrainableContainer);
        }

        private async void ConfigureExtraction_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            // Declared before the await so the save callback can refer to the window that
            // CreateAsync returns.
            ConfigureExtractionWindow configWindow = null;
            // Comes from the configuration service, not from deserializing a property as the
            // classifier designer does.
            var config = _extractorTaxonomyConfigurationService.GetConfiguration();

            // Falls back to the general help text when the training-specific resource string is
            // null or empty.
            var configureExtractionWizardHelpText =
                !string.IsNullOrEmpty(UiPath_IntelligentOCR_Activities_Design.ConfigureExtractionWizard_TrainingHelpText)
                    ? UiPath_IntelligentOCR_Activities_Design.ConfigureExtractionWizard_TrainingHelpText
                    : UiPath_IntelligentOCR_Activities_Design.ConfigureExtractionWizard_HelpText;

            // Contained items are wrapped as extractor proxies and copied into an immutable array
            // when the click is handled.
            configWindow = await ConfigureExtractionWindow.CreateAsync(
                TrainingScopeControl.TrainableContainer.Items.Select(
                    ExtractorProxy<DocumentProcessing.Contracts.Training.ITrainableExtractorActivity>.FromModelItem).ToImmutableArray(),
                "DocumentProcessing\\taxonomy.json",
                config,
                onSaveCallback: () => { _extractorTaxonomyConfigurationService.SetConfiguration(configWindow.GetConfiguration()); },
                descriptionText: configureExtractionWizardHelpText);

            // Sizing is attempted relative to this designer before the modal dialog opens.
            configWindow.TrySetWindowProportionalToParentSize(this);
            configWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                // The handler is async void, so failures from creating or showing the window
                // surface only here, as the exception message.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
