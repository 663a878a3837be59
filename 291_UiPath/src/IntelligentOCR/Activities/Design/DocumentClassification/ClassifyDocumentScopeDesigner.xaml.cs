/*
 * Designer for a scope activity that holds classifier activities and edits the scope's serialized
 * taxonomy configuration. The constructor limits the classifier container to IClassifierActivity
 * items and hands that container to a capabilities service; when no services are injected, it
 * builds a taxonomy configuration service and a capabilities service on top of it. The Configure
 * button reads the TaxonomyConfiguration property as a string and deserializes it. It then opens a
 * configuration window seeded with proxies for the contained classifiers, and the window's
 * callback serializes the edited configuration back into the same property.
 */
using System;
using System.Activities.Presentation;
using System.Collections.Immutable;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.IntelligentOCR.Activities.Common;
using UiPath.IntelligentOCR.Activities.Configuration;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ConfigureClassifiers;
using UiPath.IntelligentOCR.Activities.Design.Properties;
using UiPath.IntelligentOCR.Activities.DocumentClassification.TaxonomyMappings;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification
{
    public partial class ClassifyDocumentScopeDesigner
    {
        /// <summary>
        /// Relative taxonomy location passed to the configuration window; the other classifier
        /// designers pass the same literal inline.
        /// </summary>
        private const string ClassificationConfigurationPath = "DocumentProcessing\\taxonomy.json";

        /// <summary>
        /// Passes nulls so the internal constructor creates the default services; the internal
        /// overload lets callers inject their own.
        /// </summary>
        public ClassifyDocumentScopeDesigner()
            : this(null, null)
        {
        }

        internal ClassifyDocumentScopeDesigner(
            IConfigurationService<ClassifierTaxonomyConfiguration> classifierTaxonomyConfigurationService,
            IScopeCapabilitiesService classifierCapabilitiesService)
        {
            this.InitializeComponent();

            this.ClassifierContainer.AllowedItemType = typeof(IClassifierActivity);
            classifierTaxonomyConfigurationService ??= new TaxonomyConfigurationService<ClassifierTaxonomyConfiguration>(this);
            // The capabilities service reuses the same taxonomy service instance created or
            // injected above, so both work against one configuration source.
            classifierCapabilitiesService ??= new ScopeCapabilitiesService<IClassifierActivity, ClassifierTaxonomyConfiguration>(classifierTaxonomyConfigurationService, false);
            classifierCapabilitiesService.Init(this.ClassifierContainer);
        }

        /// <summary>
        /// async void because it is an event handler; an exception from Create or deserialization
        /// is caught here and shown in a message box.
        /// </summary>
        private async void ConfigureClassification_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            // Declared as null before Create so the callback lambda can capture the variable; the
            // lambda reads configWindow only when invoked, after the awaited Create has assigned
            // it.
            ConfigureClassificationWindow configWindow = null;

            var taxonomyConfigurationProperty = this.ModelItem.Properties["TaxonomyConfiguration"];

            // A non-string ComputedValue makes this cast throw, and the catch below then reports
            // it.
            var serializedConfig = (string)taxonomyConfigurationProperty.ComputedValue;
            var config = SerializationUtils.DeserializeFromString<ClassifierTaxonomyConfiguration>(serializedConfig);

            // The contained classifiers are projected into proxies and frozen into an immutable
            // array, so the window sees a snapshot taken when the button was clicked.
            configWindow = await ConfigureClassificationWindow.Create(
                ClassifierContainer.Items.Select(ClassifierProxy<IClassifierActivity>.FromModelItem).ToImmutableArray(),
                ClassificationConfigurationPath,
                config,
                () =>
                {
                    // The window's current configuration is serialized and written back to the
                    // same TaxonomyConfiguration property it was read from; nothing else updates
                    // the property.
                    var updatedConfig = SerializationUtils.SerializeToString(configWindow.GetConfiguration());
                    taxonomyConfigurationProperty.SetValue(updatedConfig);
                },
                Design.Properties.UiPath_IntelligentOCR_Activities_Design.ConfigureClassificationWizard_HelpText,
                true);

            configWindow.TrySetWindowProportionalToParentSize(this, 0.5, 1.0 / 3.0);
            // Blocks until the dialog closes; any change reaches the model item only through the
            // callback above.
            configWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
