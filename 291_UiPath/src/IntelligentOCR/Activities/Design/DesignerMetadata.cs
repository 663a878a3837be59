/*
 * Tells the Studio workflow designer how to present the document-processing activities: which
 * designer control draws each one, which toolbox category it appears under, which are hidden, and
 * how some properties are edited, described and grouped. Initialize receives the host API object
 * and, when it is a workflow design API, passes it to ProjectLanguageUtil. Register then fills one
 * AttributeTableBuilder with type-level and property-level attributes. None of these attributes
 * reach the designer until the last step of Register publishes the built table to MetadataStore,
 * so every attribute must be added before that call.
 */
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.PropertyEditing;
using System.ComponentModel;
using System.Windows.Markup;
using UiPath.IntelligentOCR.Activities.Design.Actions;
using UiPath.IntelligentOCR.Activities.Design.DocumentClassification;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction;
using UiPath.IntelligentOCR.Activities.Design.Digitization;
using UiPath.IntelligentOCR.Activities.Design.Properties;
using UiPath.IntelligentOCR.Activities.Design.TaxonomyManagement;
using UiPath.IntelligentOCR.Activities.Design.Training;
using UiPath.IntelligentOCR.Activities.Design.ValidationStation;
using UiPath.IntelligentOCR.Activities.Digitization;
using UiPath.IntelligentOCR.Activities.DataExtraction;
using UiPath.IntelligentOCR.Activities.DocumentClassification;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.IntelligentOCR.Activities.TaxonomyManagement;
using UiPath.IntelligentOCR.Activities.Training;
using UiPath.IntelligentOCR.Activities.ValidationStation;
using UiPath.Shared.Activities.Design.Editors;
using UiPath.Shared.Activities.Design.Utils;
using UiPath.Studio.Activities.Api;
using PresentValidationStation = UiPath.IntelligentOCR.Activities.ValidationStation.PresentValidationStation;


namespace UiPath.IntelligentOCR.Activities.Design
{
    /// <summary>
    /// Provides MetaData for the Activity library.
    /// </summary>
    /// <remarks>MetaData can be used to register custom designers or attributes.</remarks>
    public class DesignerMetadata : IRegisterMetadata
    {
        /// <summary>
        /// Receives the host's API as a plain object; any other kind of object, including null,
        /// fails the pattern match, and nothing is initialized.
        /// </summary>
        public void Initialize(object api)
        {
            if (api is IWorkflowDesignApi workflowDesignApi)
            {
                ProjectLanguageUtil.Initialize(workflowDesignApi);
            }
        }
        /// <summary>
        /// Each AddCustomAttributes call adds attributes for one type, or for one named member of
        /// it, to the shared builder. Many types get their category and their designer through
        /// separate calls that can sit far apart in this method.
        /// </summary>
        public void Register()
        {
            var builder = new AttributeTableBuilder();

            //Register the empty Designer used to hide activities
            DesignerAttribute hiddenActivityDesignerAttribute = new DesignerAttribute(typeof(EmptyDesigner));

            //validation station
            builder.AddCustomAttributes(typeof(PresentValidationStation), new DesignerAttribute(typeof(PresentValidationStationDesigner)));

            //classification station
            builder.AddCustomAttributes(typeof(PresentClassificationStation), new DesignerAttribute(typeof(PresentClassificationStationDesigner)));

            //extraction result
            builder.AddCustomAttributes(typeof(ExportExtractionResults), new DesignerAttribute(typeof(ExportExtractionResultsDesigner)));

            #region ToolboxIcons

            //The namespaces under which our activities will appear if toolbox Icon isn't set in design attributes
            CategoryAttribute appIntegrationCategory = new CategoryAttribute($"{UiPath_IntelligentOCR_Activities_Design.CategoryAppIntegration}.{UiPath_IntelligentOCR_Activities_Design.CategoryIntelligentOCR}");
            // Types given only this category appear directly in the top-level group. The actions,
            // classifiers and extractors categories further down reuse the same dot-joined
            // resource strings and add one more segment to form sub-groups.
            builder.AddCustomAttributes(typeof(ExportExtractionResults), appIntegrationCategory);
            // This is the same type as the PresentValidationStation alias declared in the using
            // directives, written out with its full namespace.
            builder.AddCustomAttributes(typeof(UiPath.IntelligentOCR.Activities.ValidationStation.PresentValidationStation), appIntegrationCategory);


            builder.AddCustomAttributes(typeof(PresentClassificationStation), appIntegrationCategory);
            builder.AddCustomAttributes(typeof(DigitizeDocumentFactory), appIntegrationCategory);
            builder.AddCustomAttributes(typeof(DigitizeDocument), appIntegrationCategory);
            // DigitizeDocument gets a custom designer here, while DigitizeDocumentFactory only
            // receives the category and gets no designer in this method.
            builder.AddCustomAttributes(typeof(DigitizeDocument), new DesignerAttribute(typeof(DigitizeDocumentDesigner)));
            builder.AddCustomAttributes(typeof(ClassifyDocumentScope), appIntegrationCategory);
            builder.AddCustomAttributes(typeof(TrainClassifiersScope), appIntegrationCategory);
            builder.AddCustomAttributes(typeof(TrainExtractorsScope), appIntegrationCategory);
            // The three scope activities get their category in the calls just above and their
            // designers here, and each scope has its own designer type.
            builder.AddCustomAttributes(typeof(ClassifyDocumentScope), new DesignerAttribute(typeof(ClassifyDocumentScopeDesigner)));
            builder.AddCustomAttributes(typeof(TrainClassifiersScope), new DesignerAttribute(typeof(TrainClassifiersScopeDesigner)));
            builder.AddCustomAttributes(typeof(TrainExtractorsScope), new DesignerAttribute(typeof(TrainExtractorsScopeDesigner)));


            //intelligent regex classification
            builder.AddCustomAttributes(typeof(KeywordBasedClassifier), new DesignerAttribute(typeof(KeywordBasedClassifierDesigner)));
            // The trainer reuses the classifier's designer type, so any change to
            // KeywordBasedClassifierDesigner affects both activities.
            builder.AddCustomAttributes(typeof(KeywordBasedClassifierTrainer), new DesignerAttribute(typeof(KeywordBasedClassifierDesigner)));

            // intelligent keyword classification
            builder.AddCustomAttributes(typeof(IntelligentKeywordClassifier), new DesignerAttribute(typeof(IntelligentClassifierDesigner)));
            // Unlike the keyword-based pair above, the intelligent keyword classifier and its
            // trainer each get a distinct designer.
            builder.AddCustomAttributes(typeof(IntelligentKeywordClassifierTrainer), new DesignerAttribute(typeof(IntelligentClassifierTrainerDesigner)));

            //Category namespaces
            #region action center
            CategoryAttribute actions = new CategoryAttribute($"{UiPath_IntelligentOCR_Activities_Design.CategoryAppIntegration}.{UiPath_IntelligentOCR_Activities_Design.CategoryIntelligentOCR}.{UiPath_IntelligentOCR_Activities_Design.Actions}");

            // One editor attribute instance is shared by two properties. It registers
            // EnumPropertyEditor as a dialog-style value editor in the property grid.
            var enumEditor = new EditorAttribute(typeof(EnumPropertyEditor), typeof(DialogPropertyValueEditor));

            // Property-level attributes are keyed by the member name as a string literal, so these
            // names must match the activity's properties exactly. The compiler does not check them
            // when a property is renamed.
            builder.AddCustomAttributes(typeof(CreateDocumentValidationAction), "ActionPriority", enumEditor);
            builder.AddCustomAttributes(typeof(CreateDocumentClassificationAction), "ActionPriority", enumEditor);

            // Each action activity goes into the actions sub-category and gets its own designer.
            // The create and wait activities are registered in matching pairs, one for validation
            // and one for classification.
            builder.AddCustomAttributes(typeof(CreateDocumentValidationAction), actions);
            builder.AddCustomAttributes(typeof(CreateDocumentValidationAction), new DesignerAttribute(typeof(CreateDocumentValidationActionDesigner)));

            builder.AddCustomAttributes(typeof(CreateDocumentClassificationAction), actions);
            builder.AddCustomAttributes(typeof(CreateDocumentClassificationAction), new DesignerAttribute(typeof(CreateDocumentClassificationActionDesigner)));

            builder.AddCustomAttributes(typeof(WaitForDocumentValidationActionAndResume), actions);
            builder.AddCustomAttributes(typeof(WaitForDocumentValidationActionAndResume), new DesignerAttribute(typeof(WaitForDocumentValidationActionAndResumeDesigner)));

            builder.AddCustomAttributes(typeof(WaitForDocumentClassificationActionAndResume), actions);
            builder.AddCustomAttributes(typeof(WaitForDocumentClassificationActionAndResume), new DesignerAttribute(typeof(WaitForDocumentClassificationActionAndResumeDesigner)));
            #endregion
            #region classifiers
            // This classifiers category is also reused inside the extractors region for
            // PositionBasedClassifierInternal.
            CategoryAttribute classifiersCategory = new CategoryAttribute($"{UiPath_IntelligentOCR_Activities_Design.CategoryAppIntegration}.{UiPath_IntelligentOCR_Activities_Design.CategoryIntelligentOCR}.{UiPath_IntelligentOCR_Activities_Design.CategoryClassifiers}");

            //intelligent regex classification
            builder.AddCustomAttributes(typeof(KeywordBasedClassifier), classifiersCategory);
            builder.AddCustomAttributes(typeof(KeywordBasedClassifierTrainer), classifiersCategory);

            // intelligent keyword classification

            builder.AddCustomAttributes(typeof(IntelligentKeywordClassifier), classifiersCategory);
            builder.AddCustomAttributes(typeof(IntelligentKeywordClassifierTrainer), classifiersCategory);
            #endregion
            #region extractors
            // Most extractor activities below use this sub-category. The exceptions are
            // DataExtractionScope and LoadTaxonomy, which get other categories.
            CategoryAttribute extractorsCategory = new CategoryAttribute($"{UiPath_IntelligentOCR_Activities_Design.CategoryAppIntegration}.{UiPath_IntelligentOCR_Activities_Design.CategoryIntelligentOCR}.{UiPath_IntelligentOCR_Activities_Design.CategoryExtractors}");

            // Although it is registered inside the extractors region, this internal classifier is
            // placed in the classifiers category and keeps a real designer. It is also made
            // non-browsable further down.
            builder.AddCustomAttributes(typeof(PositionBasedClassifierInternal), classifiersCategory);
            builder.AddCustomAttributes(typeof(PositionBasedClassifierInternal),
                new DesignerAttribute(typeof(PositionBasedClassifierDesigner)));

            builder.AddCustomAttributes(typeof(FormExtractor), extractorsCategory);
            builder.AddCustomAttributes(typeof(FormExtractor),
                new DesignerAttribute(typeof(FormExtractorDesigner)));

            // PositionBasedExtractor shares FormExtractorDesigner with FormExtractor instead of
            // having a designer of its own.
            builder.AddCustomAttributes(typeof(PositionBasedExtractor), extractorsCategory);
            builder.AddCustomAttributes(typeof(PositionBasedExtractor),
                new DesignerAttribute(typeof(FormExtractorDesigner)));

            builder.AddCustomAttributes(typeof(IntelligentFormExtractor), extractorsCategory);
            builder.AddCustomAttributes(typeof(IntelligentFormExtractor),
                new DesignerAttribute(typeof(IntelligentFormExtractorDesigner)));

            // DataExtractionScope, and LoadTaxonomy below it, receive appIntegrationCategory
            // rather than extractorsCategory, so they sit in the top-level group beside the scope
            // activities.
            builder.AddCustomAttributes(typeof(DataExtractionScope),
                appIntegrationCategory); // exception: meant to be found in extractors category
            builder.AddCustomAttributes(typeof(DataExtractionScope),
                new DesignerAttribute(typeof(DataExtractionScopeDesigner)));

            // LoadTaxonomy gets the same top-level category as DataExtractionScope, together with
            // its own LoadTaxonomyDesigner.
            builder.AddCustomAttributes(typeof(LoadTaxonomy),
                appIntegrationCategory); // exception: meant to be found in extractors category
            builder.AddCustomAttributes(typeof(LoadTaxonomy),
                new DesignerAttribute(typeof(LoadTaxonomyDesigner)));

            builder.AddCustomAttributes(typeof(RegexBasedExtractor),
                extractorsCategory);
            builder.AddCustomAttributes(typeof(RegexBasedExtractor),
                new DesignerAttribute(typeof(RegexExtractorDesigner)));

            //intelligent keyword extraction
            builder.AddCustomAttributes(typeof(AnchorBasedExtractorInternal), extractorsCategory);
            // This uses the shared hidden-activity designer attribute created at the start of
            // Register. PositionBasedClassifierInternal does not get that attribute and keeps
            // PositionBasedClassifierDesigner.
            builder.AddCustomAttributes(typeof(AnchorBasedExtractorInternal),
                hiddenActivityDesignerAttribute);
            #endregion

            //Set invisible activities to hide from studio
            builder.AddCustomAttributes(typeof(PositionBasedClassifierInternal),
                new BrowsableAttribute(false));
            // BrowsableAttribute(false) is set on both internal types: the classifier in the call
            // just before this one and the extractor here. Their categories and designers stay
            // registered all the same.
            builder.AddCustomAttributes(typeof(AnchorBasedExtractorInternal),
                new BrowsableAttribute(false));

            #endregion

            #region Property Descriptions Metadata

            // The description text comes from resource entries, so what the property grid shows
            // for ActionOutput changes with the resource file, not with this code.
            builder.AddCustomAttributes(typeof(CreateDocumentValidationAction), "ActionOutput", new DescriptionAttribute(UiPath_IntelligentOCR_Activities.CreateDocumentValidationAction_ActionOutputDescription));
            builder.AddCustomAttributes(typeof(CreateDocumentClassificationAction), "ActionOutput", new DescriptionAttribute(UiPath_IntelligentOCR_Activities.CreateDocumentClassificationAction_ActionOutputDescription));

            // These five properties of the validation action are grouped under one data-input
            // category in the property grid.
            builder.AddCustomAttributes(typeof(CreateDocumentValidationAction), "DocumentPath", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentValidationDataInput));
            builder.AddCustomAttributes(typeof(CreateDocumentValidationAction), "DocumentObjectModel", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentValidationDataInput));
            builder.AddCustomAttributes(typeof(CreateDocumentValidationAction), "DocumentText", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentValidationDataInput));
            builder.AddCustomAttributes(typeof(CreateDocumentValidationAction), "Taxonomy", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentValidationDataInput));
            builder.AddCustomAttributes(typeof(CreateDocumentValidationAction), "AutomaticExtractionResults", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentValidationDataInput));

            // The classification action groups the same property names under its own input
            // category, except that the last one is AutomaticClassificationResults.
            builder.AddCustomAttributes(typeof(CreateDocumentClassificationAction), "DocumentPath", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentClassificationDataInput));
            builder.AddCustomAttributes(typeof(CreateDocumentClassificationAction), "DocumentObjectModel", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentClassificationDataInput));
            builder.AddCustomAttributes(typeof(CreateDocumentClassificationAction), "DocumentText", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentClassificationDataInput));
            builder.AddCustomAttributes(typeof(CreateDocumentClassificationAction), "Taxonomy", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentClassificationDataInput));
            builder.AddCustomAttributes(typeof(CreateDocumentClassificationAction), "AutomaticClassificationResults", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentClassificationDataInput));

            // The wait activities group four document properties under output categories instead,
            // and no automatic-results property is listed for them.
            builder.AddCustomAttributes(typeof(WaitForDocumentValidationActionAndResume), "DocumentPath", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentValidationDataOutput));
            builder.AddCustomAttributes(typeof(WaitForDocumentValidationActionAndResume), "DocumentObjectModel", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentValidationDataOutput));
            builder.AddCustomAttributes(typeof(WaitForDocumentValidationActionAndResume), "DocumentText", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentValidationDataOutput));
            builder.AddCustomAttributes(typeof(WaitForDocumentValidationActionAndResume), "Taxonomy", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentValidationDataOutput));

            // This mirrors the validation wait activity, using the classification output category.
            builder.AddCustomAttributes(typeof(WaitForDocumentClassificationActionAndResume), "DocumentPath", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentClassificationDataOutput));
            builder.AddCustomAttributes(typeof(WaitForDocumentClassificationActionAndResume), "DocumentObjectModel", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentClassificationDataOutput));
            builder.AddCustomAttributes(typeof(WaitForDocumentClassificationActionAndResume), "DocumentText", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentClassificationDataOutput));
            builder.AddCustomAttributes(typeof(WaitForDocumentClassificationActionAndResume), "Taxonomy", new CategoryAttribute(UiPath_IntelligentOCR_Activities.DocumentClassificationDataOutput));

            #endregion
            // Only this call makes the collected attributes visible to the designer, which is why
            // it stays last in Register.
            MetadataStore.AddAttributeTable(builder.CreateTable());
        }
    }
}
