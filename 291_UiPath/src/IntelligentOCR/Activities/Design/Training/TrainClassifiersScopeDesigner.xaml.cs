/*
 * Designer for a scope holding trainable classifier activities and their taxonomy mapping. The
 * constructor limits the container to ITrainableClassifierActivity items and binds a taxonomy
 * configuration service to this designer. It then initializes a capabilities service over the
 * container. The configure button deserializes the stored configuration and opens a modal window
 * listing the contained classifiers. Changes are written back through the configuration service
 * only from the window's save callback.
 */
using System.Activities.Presentation;
using System.Collections.Immutable;
using System.Linq;
using System.Windows;
using UiPath.IntelligentOCR.Activities.Common;
using UiPath.IntelligentOCR.Activities.Configuration;
using UiPath.IntelligentOCR.Activities.DocumentClassification.TaxonomyMappings;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ConfigureClassifiers;
using UiPath.IntelligentOCR.Activities.Design.Properties;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF;

namespace UiPath.IntelligentOCR.Activities.Design.Training
{
    public partial class TrainClassifiersScopeDesigner : ActivityDesigner
    {
        private readonly IConfigurationService<ClassifierTaxonomyConfiguration> _classifierTaxonomyConfigurationService;

        public TrainClassifiersScopeDesigner()
        {
            InitializeComponent();

            TrainingScopeControl.TrainableContainer.AllowedItemType =
                typeof(DocumentProcessing.Contracts.Training.ITrainableClassifierActivity);

            _classifierTaxonomyConfigurationService =
                new TaxonomyConfigurationService<ClassifierTaxonomyConfiguration>(this);

            // The capabilities service is built over the same configuration service that the save
            // callback later writes to.
            new ScopeCapabilitiesService<DocumentProcessing.Contracts.Training.ITrainableClassifierActivity,
                    ClassifierTaxonomyConfiguration>(_classifierTaxonomyConfigurationService, true)
                .Init(TrainingScopeControl.TrainableContainer);
        }

        private async void ConfigureClassification_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            // Declared before the await so the save callback can refer to the window that Create
            // returns.
            ConfigureClassificationWindow configWindow = null;
            // Reads the TaxonomyConfiguration property string directly rather than asking the
            // configuration service, unlike the extractor designer.
            var config =
                SerializationUtils.DeserializeFromString<ClassifierTaxonomyConfiguration>(
                    (string) ModelItem.Properties["TaxonomyConfiguration"].ComputedValue);
            // Uses the general help text when the training-specific resource string is null or
            // empty.
            var configureClassificationWizardHelpText =
                !string.IsNullOrEmpty(UiPath_IntelligentOCR_Activities_Design.ConfigureClassificationWizard_TrainingHelpText)
                    ? UiPath_IntelligentOCR_Activities_Design.ConfigureClassificationWizard_TrainingHelpText
                    : UiPath_IntelligentOCR_Activities_Design.ConfigureClassificationWizard_HelpText;

            // Each contained item is wrapped as a classifier proxy, and the list is copied into an
            // immutable array at click time.
            configWindow = await ConfigureClassificationWindow.Create(
                TrainingScopeControl.TrainableContainer.Items.Select(ClassifierProxy<DocumentProcessing.Contracts.Training.ITrainableClassifierActivity>.FromModelItem).ToImmutableArray(),
                "DocumentProcessing\\taxonomy.json",
                config,
                onSaveCallback: () => { _classifierTaxonomyConfigurationService.SetConfiguration(configWindow.GetConfiguration()); },
                descriptionText: configureClassificationWizardHelpText);

            configWindow.TrySetWindowProportionalToParentSize(this);
            configWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                // The handler is async void, so this catch is the only place errors from creating
                // or showing the window are handled; they appear as a message box.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
