namespace UiPath.IntelligentOCR.Activities.Properties {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class UiPath_IntelligentOCR_Activities {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UiPath_IntelligentOCR_Activities() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UiPath.IntelligentOCR.Activities.Properties.UiPath.IntelligentOCR.Activit" +
                            "ies", typeof(UiPath_IntelligentOCR_Activities).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ActionCatalogDescription {
            get {
                return ResourceManager.GetString("ActionCatalogDescription", resourceCulture);
            }
        }
        
        public static string ActionCatalogDisplayName {
            get {
                return ResourceManager.GetString("ActionCatalogDisplayName", resourceCulture);
            }
        }
        
        public static string ActionDetails {
            get {
                return ResourceManager.GetString("ActionDetails", resourceCulture);
            }
        }

        public static string ActionInputDescription {
            get {
                return ResourceManager.GetString("ActionInputDescription", resourceCulture);
            }
        }
        
        public static string ActionInputDisplayName {
            get {
                return ResourceManager.GetString("ActionInputDisplayName", resourceCulture);
            }
        }
        
        public static string ActionOutputCategory {
            get {
                return ResourceManager.GetString("ActionOutputCategory", resourceCulture);
            }
        }
        
        public static string ActionOutputDisplayName {
            get {
                return ResourceManager.GetString("ActionOutputDisplayName", resourceCulture);
            }
        }
        
        public static string ActionPriorityDescription {
            get {
                return ResourceManager.GetString("ActionPriorityDescription", resourceCulture);
            }
        }
        
        public static string ActionPriorityDisplayName {
            get {
                return ResourceManager.GetString("ActionPriorityDisplayName", resourceCulture);
            }
        }
        
        public static string ActionTitleDescription {
            get {
                return ResourceManager.GetString("ActionTitleDescription", resourceCulture);
            }
        }
        
        public static string ActionTitleDisplayName {
            get {
                return ResourceManager.GetString("ActionTitleDisplayName", resourceCulture);
            }
        }
        
        public static string ActivatorCreateInstanceError {
            get {
                return ResourceManager.GetString("ActivatorCreateInstanceError", resourceCulture);
            }
        }
        
        public static string AnchorBased_ConfigurationDescription {
            get {
                return ResourceManager.GetString("AnchorBased_ConfigurationDescription", resourceCulture);
            }
        }
        
        public static string AnchorBased_ConfigurationDisplayName {
            get {
                return ResourceManager.GetString("AnchorBased_ConfigurationDisplayName", resourceCulture);
            }
        }
        
        public static string AnchorBased_TheConfigurationIsCorrupt {
            get {
                return ResourceManager.GetString("AnchorBased_TheConfigurationIsCorrupt", resourceCulture);
            }
        }
        
        public static string AnchorBasedExtractorDescription {
            get {
                return ResourceManager.GetString("AnchorBasedExtractorDescription", resourceCulture);
            }
        }
        
        public static string AnchorBasedExtractorDisplayName {
            get {
                return ResourceManager.GetString("AnchorBasedExtractorDisplayName", resourceCulture);
            }
        }
        
        public static string ArgumentIgnoredWarning {
            get {
                return ResourceManager.GetString("ArgumentIgnoredWarning", resourceCulture);
            }
        }
        
        public static string AuthTokenRequestFailedErrorMessage {
            get {
                return ResourceManager.GetString("AuthTokenRequestFailedErrorMessage", resourceCulture);
            }
        }
        
        public static string AutomaticClassificationResultsDescription {
            get {
                return ResourceManager.GetString("AutomaticClassificationResultsDescription", resourceCulture);
            }
        }
        
        public static string AutomaticClassificationResultsDisplayName {
            get {
                return ResourceManager.GetString("AutomaticClassificationResultsDisplayName", resourceCulture);
            }
        }
        
        public static string AutomaticExtractionResultDomMismatch {
            get {
                return ResourceManager.GetString("AutomaticExtractionResultDomMismatch", resourceCulture);
            }
        }
        
        public static string AutomaticExtractionResultsDescription {
            get {
                return ResourceManager.GetString("AutomaticExtractionResultsDescription", resourceCulture);
            }
        }
        
        public static string AutomaticExtractionResultsDisplayName {
            get {
                return ResourceManager.GetString("AutomaticExtractionResultsDisplayName", resourceCulture);
            }
        }
        
        public static string AutomaticExtractionResultsForTrainingDescription {
            get {
                return ResourceManager.GetString("AutomaticExtractionResultsForTrainingDescription", resourceCulture);
            }
        }
        
        public static string AutomaticExtractionResultsForTrainingDisplayName {
            get {
                return ResourceManager.GetString("AutomaticExtractionResultsForTrainingDisplayName", resourceCulture);
            }
        }
        
        public static string BucketDirectoryPathDescription {
            get {
                return ResourceManager.GetString("BucketDirectoryPathDescription", resourceCulture);
            }
        }
        
        public static string BucketDirectoryPathDisplayName {
            get {
                return ResourceManager.GetString("BucketDirectoryPathDisplayName", resourceCulture);
            }
        }
        
        public static string BucketDirectoryPathNotSetError {
            get {
                return ResourceManager.GetString("BucketDirectoryPathNotSetError", resourceCulture);
            }
        }
        
        public static string BucketNameDescription {
            get {
                return ResourceManager.GetString("BucketNameDescription", resourceCulture);
            }
        }
        
        public static string BucketNameDisplayName {
            get {
                return ResourceManager.GetString("BucketNameDisplayName", resourceCulture);
            }
        }
        
        public static string ClassificationResultDescription {
            get {
                return ResourceManager.GetString("ClassificationResultDescription", resourceCulture);
            }
        }
        
        public static string ClassificationResultDisplayName {
            get {
                return ResourceManager.GetString("ClassificationResultDisplayName", resourceCulture);
            }
        }
        
        public static string ClassificationResultForExtractionDescription {
            get {
                return ResourceManager.GetString("ClassificationResultForExtractionDescription", resourceCulture);
            }
        }
        
        public static string ClassificationResultsDescription {
            get {
                return ResourceManager.GetString("ClassificationResultsDescription", resourceCulture);
            }
        }
        
        public static string ClassificationResultsDisplayName {
            get {
                return ResourceManager.GetString("ClassificationResultsDisplayName", resourceCulture);
            }
        }
        
        public static string ClassifierMustDeriveFromAbstractClasses {
            get {
                return ResourceManager.GetString("ClassifierMustDeriveFromAbstractClasses", resourceCulture);
            }
        }
        
        public static string ClassifyDocumentScopeDescription {
            get {
                return ResourceManager.GetString("ClassifyDocumentScopeDescription", resourceCulture);
            }
        }
        
        public static string ClassifyDocumentScopeDisplayName {
            get {
                return ResourceManager.GetString("ClassifyDocumentScopeDisplayName", resourceCulture);
            }
        }
        
        public static string Common {
            get {
                return ResourceManager.GetString("Common", resourceCulture);
            }
        }
        
        public static string ConfigurationIsIncompatible {
            get {
                return ResourceManager.GetString("ConfigurationIsIncompatible", resourceCulture);
            }
        }
        
        public static string ConfigureRegexExtractorWizard_ConfigurationIsCorrupt {
            get {
                return ResourceManager.GetString("ConfigureRegexExtractorWizard_ConfigurationIsCorrupt", resourceCulture);
            }
        }
        
        public static string ContinueOnError {
            get {
                return ResourceManager.GetString("ContinueOnError", resourceCulture);
            }
        }
        
        public static string ContinueOnErrorDescription {
            get {
                return ResourceManager.GetString("ContinueOnErrorDescription", resourceCulture);
            }
        }
        
        public static string CreateDocumentClassificationAction_ActionOutputDescription {
            get {
                return ResourceManager.GetString("CreateDocumentClassificationAction_ActionOutputDescription", resourceCulture);
            }
        }
        
        public static string CreateDocumentClassificationActionActivityName {
            get {
                return ResourceManager.GetString("CreateDocumentClassificationActionActivityName", resourceCulture);
            }
        }
        
        public static string CreateDocumentClassificationActionDescription {
            get {
                return ResourceManager.GetString("CreateDocumentClassificationActionDescription", resourceCulture);
            }
        }
        
        public static string CreateDocumentValidationAction_ActionOutputDescription {
            get {
                return ResourceManager.GetString("CreateDocumentValidationAction_ActionOutputDescription", resourceCulture);
            }
        }
        
        public static string CreateDocumentValidationActionActivityName {
            get {
                return ResourceManager.GetString("CreateDocumentValidationActionActivityName", resourceCulture);
            }
        }
        
        public static string CreateDocumentValidationActionDescription {
            get {
                return ResourceManager.GetString("CreateDocumentValidationActionDescription", resourceCulture);
            }
        }
        
        public static string DataExtractionScopeDescription {
            get {
                return ResourceManager.GetString("DataExtractionScopeDescription", resourceCulture);
            }
        }
        
        public static string DataExtractionScopeDisplayName {
            get {
                return ResourceManager.GetString("DataExtractionScopeDisplayName", resourceCulture);
            }
        }
        
        public static string DataSetDescription {
            get {
                return ResourceManager.GetString("DataSetDescription", resourceCulture);
            }
        }
        
        public static string DataSetDisplayName {
            get {
                return ResourceManager.GetString("DataSetDisplayName", resourceCulture);
            }
        }
        
        public static string DegreeOfParallelismDescription {
            get {
                return ResourceManager.GetString("DegreeOfParallelismDescription", resourceCulture);
            }
        }
        
        public static string DegreeOfParallelismDisplayName {
            get {
                return ResourceManager.GetString("DegreeOfParallelismDisplayName", resourceCulture);
            }
        }
        
        public static string DeprecatedActivityUsageWarning {
            get {
                return ResourceManager.GetString("DeprecatedActivityUsageWarning", resourceCulture);
            }
        }
        
        public static string DeprecatedActivityWarning {
            get {
                return ResourceManager.GetString("DeprecatedActivityWarning", resourceCulture);
            }
        }
        
        public static string DigitizeDocumentActivityDescription {
            get {
                return ResourceManager.GetString("DigitizeDocumentActivityDescription", resourceCulture);
            }
        }
        
        public static string DigitizeDocumentActivityName {
            get {
                return ResourceManager.GetString("DigitizeDocumentActivityName", resourceCulture);
            }
        }
        
        public static string DocumentActionMissingActionInputException {
            get {
                return ResourceManager.GetString("DocumentActionMissingActionInputException", resourceCulture);
            }
        }
        
        public static string DocumentActionMissingActionTitleException {
            get {
                return ResourceManager.GetString("DocumentActionMissingActionTitleException", resourceCulture);
            }
        }
        
        public static string DocumentActionMissingBucketFolderPathException {
            get {
                return ResourceManager.GetString("DocumentActionMissingBucketFolderPathException", resourceCulture);
            }
        }
        
        public static string DocumentActionMissingBucketNameException {
            get {
                return ResourceManager.GetString("DocumentActionMissingBucketNameException", resourceCulture);
            }
        }
        
        public static string DocumentActionMissingDigitizationException {
            get {
                return ResourceManager.GetString("DocumentActionMissingDigitizationException", resourceCulture);
            }
        }
        
        public static string DocumentActionMissingOriginalFilePathException {
            get {
                return ResourceManager.GetString("DocumentActionMissingOriginalFilePathException", resourceCulture);
            }
        }
        
        public static string DocumentActionMissingTaxonomyException {
            get {
                return ResourceManager.GetString("DocumentActionMissingTaxonomyException", resourceCulture);
            }
        }
        
        public static string DocumentClassificationDataInput {
            get {
                return ResourceManager.GetString("DocumentClassificationDataInput", resourceCulture);
            }
        }
        
        public static string DocumentClassificationDataOutput {
            get {
                return ResourceManager.GetString("DocumentClassificationDataOutput", resourceCulture);
            }
        }
        
        public static string DocumentObjectModelDescription {
            get {
                return ResourceManager.GetString("DocumentObjectModelDescription", resourceCulture);
            }
        }
        
        public static string DocumentObjectModelDisplayName {
            get {
                return ResourceManager.GetString("DocumentObjectModelDisplayName", resourceCulture);
            }
        }
        
        public static string DocumentPathDescription {
            get {
                return ResourceManager.GetString("DocumentPathDescription", resourceCulture);
            }
        }
        
        public static string DocumentPathDisplayName {
            get {
                return ResourceManager.GetString("DocumentPathDisplayName", resourceCulture);
            }
        }
        
        public static string DocumentPathNotFoundException {
            get {
                return ResourceManager.GetString("DocumentPathNotFoundException", resourceCulture);
            }
        }
        
        public static string DocumentTextDescription {
            get {
                return ResourceManager.GetString("DocumentTextDescription", resourceCulture);
            }
        }
        
        public static string DocumentTextDisplayName {
            get {
                return ResourceManager.GetString("DocumentTextDisplayName", resourceCulture);
            }
        }
        
        public static string DocumentTypeIdDescription {
            get {
                return ResourceManager.GetString("DocumentTypeIdDescription", resourceCulture);
            }
        }
        
        public static string DocumentTypeIdDisplayName {
            get {
                return ResourceManager.GetString("DocumentTypeIdDisplayName", resourceCulture);
            }
        }
        
        public static string DocumentValidationDataInput {
            get {
                return ResourceManager.GetString("DocumentValidationDataInput", resourceCulture);
            }
        }
        
        public static string DocumentValidationDataOutput {
            get {
                return ResourceManager.GetString("DocumentValidationDataOutput", resourceCulture);
            }
        }
        
        public static string DomTextMismatch {
            get {
                return ResourceManager.GetString("DomTextMismatch", resourceCulture);
            }
        }
        
        public static string DoNotAssignAnyValueToPersistenceId {
            get {
                return ResourceManager.GetString("DoNotAssignAnyValueToPersistenceId", resourceCulture);
            }
        }
        
        public static string DownloadDirectoryPathDescription {
            get {
                return ResourceManager.GetString("DownloadDirectoryPathDescription", resourceCulture);
            }
        }
        
        public static string DownloadDirectoryPathDisplayName {
            get {
                return ResourceManager.GetString("DownloadDirectoryPathDisplayName", resourceCulture);
            }
        }
        
        public static string DownloadDirectoryPathNotSetError {
            get {
                return ResourceManager.GetString("DownloadDirectoryPathNotSetError", resourceCulture);
            }
        }
        
        public static string ExportExtractionResultsDescription {
            get {
                return ResourceManager.GetString("ExportExtractionResultsDescription", resourceCulture);
            }
        }
        
        public static string ExportExtractionResultsDisplayName {
            get {
                return ResourceManager.GetString("ExportExtractionResultsDisplayName", resourceCulture);
            }
        }
        
        public static string ExtractionResultsDescription {
            get {
                return ResourceManager.GetString("ExtractionResultsDescription", resourceCulture);
            }
        }
        
        public static string ExtractionResultsDisplayName {
            get {
                return ResourceManager.GetString("ExtractionResultsDisplayName", resourceCulture);
            }
        }
        
        public static string ExtractorDuplicateFieldsError {
            get {
                return ResourceManager.GetString("ExtractorDuplicateFieldsError", resourceCulture);
            }
        }
        
        public static string ExtractorMustDeriveFromAbstractClasses {
            get {
                return ResourceManager.GetString("ExtractorMustDeriveFromAbstractClasses", resourceCulture);
            }
        }
        
        public static string ExtractorsConfigurationIsIncompatible {
            get {
                return ResourceManager.GetString("ExtractorsConfigurationIsIncompatible", resourceCulture);
            }
        }
        
        public static string ExtractorTooManyFieldsError {
            get {
                return ResourceManager.GetString("ExtractorTooManyFieldsError", resourceCulture);
            }
        }
        
        public static string FolderPathDescription {
            get {
                return ResourceManager.GetString("FolderPathDescription", resourceCulture);
            }
        }
        
        public static string FolderPathDisplayName {
            get {
                return ResourceManager.GetString("FolderPathDisplayName", resourceCulture);
            }
        }
        
        public static string ForceApplyOcrDescription {
            get {
                return ResourceManager.GetString("ForceApplyOcrDescription", resourceCulture);
            }
        }
        
        public static string ForceApplyOcrDisplayName {
            get {
                return ResourceManager.GetString("ForceApplyOcrDisplayName", resourceCulture);
            }
        }
        
        public static string FormatValuesIfPossibleDescription {
            get {
                return ResourceManager.GetString("FormatValuesIfPossibleDescription", resourceCulture);
            }
        }
        
        public static string FormatValuesIfPossibleDisplayName {
            get {
                return ResourceManager.GetString("FormatValuesIfPossibleDisplayName", resourceCulture);
            }
        }
        
        public static string FormExtractorApiKeyDescription {
            get {
                return ResourceManager.GetString("FormExtractorApiKeyDescription", resourceCulture);
            }
        }
        
        public static string FormExtractorApiKeyDisplayName {
            get {
                return ResourceManager.GetString("FormExtractorApiKeyDisplayName", resourceCulture);
            }
        }
        
        public static string FormExtractorDescription {
            get {
                return ResourceManager.GetString("FormExtractorDescription", resourceCulture);
            }
        }
        
        public static string FormExtractorDisplayName {
            get {
                return ResourceManager.GetString("FormExtractorDisplayName", resourceCulture);
            }
        }
        
        public static string FormExtractorEndpointDescription {
            get {
                return ResourceManager.GetString("FormExtractorEndpointDescription", resourceCulture);
            }
        }
        
        public static string FormExtractorEndpointDisplayName {
            get {
                return ResourceManager.GetString("FormExtractorEndpointDisplayName", resourceCulture);
            }
        }
        
        public static string HumanValidatedClassificationDataDescription {
            get {
                return ResourceManager.GetString("HumanValidatedClassificationDataDescription", resourceCulture);
            }
        }
        
        public static string HumanValidatedClassificationDataDisplayName {
            get {
                return ResourceManager.GetString("HumanValidatedClassificationDataDisplayName", resourceCulture);
            }
        }
        
        public static string HumanValidatedClassificationResultDomMismatch {
            get {
                return ResourceManager.GetString("HumanValidatedClassificationResultDomMismatch", resourceCulture);
            }
        }
        
        public static string HumanValidatedDataDescription {
            get {
                return ResourceManager.GetString("HumanValidatedDataDescription", resourceCulture);
            }
        }
        
        public static string HumanValidatedDataDisplayName {
            get {
                return ResourceManager.GetString("HumanValidatedDataDisplayName", resourceCulture);
            }
        }
        
        public static string HumanValidatedExtractionResultDomMismatch {
            get {
                return ResourceManager.GetString("HumanValidatedExtractionResultDomMismatch", resourceCulture);
            }
        }
        
        public static string IncludeConfidenceDescription {
            get {
                return ResourceManager.GetString("IncludeConfidenceDescription", resourceCulture);
            }
        }
        
        public static string IncludeConfidenceDisplayName {
            get {
                return ResourceManager.GetString("IncludeConfidenceDisplayName", resourceCulture);
            }
        }
        
        public static string Input {
            get {
                return ResourceManager.GetString("Input", resourceCulture);
            }
        }
        
        public static string InputDocumentNotFoundException {
            get {
                return ResourceManager.GetString("InputDocumentNotFoundException", resourceCulture);
            }
        }
        
        public static string InputOutput {
            get {
                return ResourceManager.GetString("InputOutput", resourceCulture);
            }
        }
        
        public static string IntelligentFormExtractorDescription {
            get {
                return ResourceManager.GetString("IntelligentFormExtractorDescription", resourceCulture);
            }
        }
        
        public static string IntelligentFormExtractorDisplayName {
            get {
                return ResourceManager.GetString("IntelligentFormExtractorDisplayName", resourceCulture);
            }
        }
        
        public static string IntelligentKeywordClassifierApiKeyDescription {
            get {
                return ResourceManager.GetString("IntelligentKeywordClassifierApiKeyDescription", resourceCulture);
            }
        }
        
        public static string IntelligentKeywordClassifierApiKeyDisplayName {
            get {
                return ResourceManager.GetString("IntelligentKeywordClassifierApiKeyDisplayName", resourceCulture);
            }
        }
        
        public static string IntelligentKeywordClassifierDescription {
            get {
                return ResourceManager.GetString("IntelligentKeywordClassifierDescription", resourceCulture);
            }
        }
        
        public static string IntelligentKeywordClassifierDisplayName {
            get {
                return ResourceManager.GetString("IntelligentKeywordClassifierDisplayName", resourceCulture);
            }
        }
        
        public static string IntelligentKeywordClassifierEndpointDescription {
            get {
                return ResourceManager.GetString("IntelligentKeywordClassifierEndpointDescription", resourceCulture);
            }
        }
        
        public static string IntelligentKeywordClassifierEndpointDisplayName {
            get {
                return ResourceManager.GetString("IntelligentKeywordClassifierEndpointDisplayName", resourceCulture);
            }
        }
        
        public static string IntelligentKeywordClassifierTrainerDescription {
            get {
                return ResourceManager.GetString("IntelligentKeywordClassifierTrainerDescription", resourceCulture);
            }
        }
        
        public static string IntelligentKeywordClassifierTrainerDisplayName {
            get {
                return ResourceManager.GetString("IntelligentKeywordClassifierTrainerDisplayName", resourceCulture);
            }
        }
        
        public static string InvalidActionTypeForWaiting {
            get {
                return ResourceManager.GetString("InvalidActionTypeForWaiting", resourceCulture);
            }
        }
        
        public static string InvalidBucketName {
            get {
                return ResourceManager.GetString("InvalidBucketName", resourceCulture);
            }
        }
        
        public static string InvalidContentTypException {
            get {
                return ResourceManager.GetString("InvalidContentTypException", resourceCulture);
            }
        }
        
        public static string InvalidDegreeOfParallelismException {
            get {
                return ResourceManager.GetString("InvalidDegreeOfParallelismException", resourceCulture);
            }
        }
        
        public static string InvalidInputDocumentException {
            get {
                return ResourceManager.GetString("InvalidInputDocumentException", resourceCulture);
            }
        }
        
        public static string InvalidPathException {
            get {
                return ResourceManager.GetString("InvalidPathException", resourceCulture);
            }
        }
        
        public static string KeywordBasedClassifierDescription {
            get {
                return ResourceManager.GetString("KeywordBasedClassifierDescription", resourceCulture);
            }
        }
        
        public static string KeywordBasedClassifierDisplayName {
            get {
                return ResourceManager.GetString("KeywordBasedClassifierDisplayName", resourceCulture);
            }
        }
        
        public static string KeywordBasedClassifierTrainerDescription {
            get {
                return ResourceManager.GetString("KeywordBasedClassifierTrainerDescription", resourceCulture);
            }
        }
        
        public static string KeywordBasedClassifierTrainerDisplayName {
            get {
                return ResourceManager.GetString("KeywordBasedClassifierTrainerDisplayName", resourceCulture);
            }
        }
        
        public static string LearningDataDescription {
            get {
                return ResourceManager.GetString("LearningDataDescription", resourceCulture);
            }
        }
        
        public static string LearningDataDisplayName {
            get {
                return ResourceManager.GetString("LearningDataDisplayName", resourceCulture);
            }
        }
        
        public static string LearningFilePathDescription {
            get {
                return ResourceManager.GetString("LearningFilePathDescription", resourceCulture);
            }
        }
        
        public static string LearningFilePathDisplayName {
            get {
                return ResourceManager.GetString("LearningFilePathDisplayName", resourceCulture);
            }
        }
        
        public static string LoadTaxonomyDescription {
            get {
                return ResourceManager.GetString("LoadTaxonomyDescription", resourceCulture);
            }
        }
        
        public static string LoadTaxonomyDisplayName {
            get {
                return ResourceManager.GetString("LoadTaxonomyDisplayName", resourceCulture);
            }
        }
        
        public static string LocalDocumentPathDescription {
            get {
                return ResourceManager.GetString("LocalDocumentPathDescription", resourceCulture);
            }
        }
        
        public static string MinOverlapPercentDescription {
            get {
                return ResourceManager.GetString("MinOverlapPercentDescription", resourceCulture);
            }
        }
        
        public static string MinOverlapPercentDisplayName {
            get {
                return ResourceManager.GetString("MinOverlapPercentDisplayName", resourceCulture);
            }
        }
        
        public static string MissingApiKeyException {
            get {
                return ResourceManager.GetString("MissingApiKeyException", resourceCulture);
            }
        }
        
        public static string MissingAutomaticallyExtractedData {
            get {
                return ResourceManager.GetString("MissingAutomaticallyExtractedData", resourceCulture);
            }
        }
        
        public static string MissingBlobPathException {
            get {
                return ResourceManager.GetString("MissingBlobPathException", resourceCulture);
            }
        }
        
        public static string MissingClassificationResult {
            get {
                return ResourceManager.GetString("MissingClassificationResult", resourceCulture);
            }
        }
        
        public static string MissingClassifierException {
            get {
                return ResourceManager.GetString("MissingClassifierException", resourceCulture);
            }
        }
        
        public static string MissingDigitizationException {
            get {
                return ResourceManager.GetString("MissingDigitizationException", resourceCulture);
            }
        }
        
        public static string MissingDocumentTypes {
            get {
                return ResourceManager.GetString("MissingDocumentTypes", resourceCulture);
            }
        }
        
        public static string MissingDomException {
            get {
                return ResourceManager.GetString("MissingDomException", resourceCulture);
            }
        }
        
        public static string MissingEndpointException {
            get {
                return ResourceManager.GetString("MissingEndpointException", resourceCulture);
            }
        }
        
        public static string MissingExtractorException {
            get {
                return ResourceManager.GetString("MissingExtractorException", resourceCulture);
            }
        }
        
        public static string MissingHumanValidatedData {
            get {
                return ResourceManager.GetString("MissingHumanValidatedData", resourceCulture);
            }
        }
        
        public static string MissingLearningPathException {
            get {
                return ResourceManager.GetString("MissingLearningPathException", resourceCulture);
            }
        }
        
        public static string MissingLocalDirectoryPathException {
            get {
                return ResourceManager.GetString("MissingLocalDirectoryPathException", resourceCulture);
            }
        }
        
        public static string MissingOriginalFilePathException {
            get {
                return ResourceManager.GetString("MissingOriginalFilePathException", resourceCulture);
            }
        }
        
        public static string MissingTaxonomyException {
            get {
                return ResourceManager.GetString("MissingTaxonomyException", resourceCulture);
            }
        }
        
        public static string MissingTextException {
            get {
                return ResourceManager.GetString("MissingTextException", resourceCulture);
            }
        }
        
        public static string MissingTrainableException {
            get {
                return ResourceManager.GetString("MissingTrainableException", resourceCulture);
            }
        }
        
        public static string NoApiKeyNoMlSkillErrorMessage {
            get {
                return ResourceManager.GetString("NoApiKeyNoMlSkillErrorMessage", resourceCulture);
            }
        }
        
        public static string NoDocumentTypeId {
            get {
                return ResourceManager.GetString("NoDocumentTypeId", resourceCulture);
            }
        }
        
        public static string NoOCREngineException {
            get {
                return ResourceManager.GetString("NoOCREngineException", resourceCulture);
            }
        }
        
        public static string OneAndOnlyOneFieldMustBeFilledIn {
            get {
                return ResourceManager.GetString("OneAndOnlyOneFieldMustBeFilledIn", resourceCulture);
            }
        }
        
        public static string OrchestratorResponseIsNullError {
            get {
                return ResourceManager.GetString("OrchestratorResponseIsNullError", resourceCulture);
            }
        }
        
        public static string Output {
            get {
                return ResourceManager.GetString("Output", resourceCulture);
            }
        }
        
        public static string PleaseConfigureAllClassifiers {
            get {
                return ResourceManager.GetString("PleaseConfigureAllClassifiers", resourceCulture);
            }
        }
        
        public static string PleaseConfigureAllExtractors {
            get {
                return ResourceManager.GetString("PleaseConfigureAllExtractors", resourceCulture);
            }
        }
        
        public static string PositionBasedClassifierActivityDescription {
            get {
                return ResourceManager.GetString("PositionBasedClassifierActivityDescription", resourceCulture);
            }
        }
        
        public static string PositionBasedClassifierActivityName {
            get {
                return ResourceManager.GetString("PositionBasedClassifierActivityName", resourceCulture);
            }
        }
        
        public static string PositionBasedExtractorDescription {
            get {
                return ResourceManager.GetString("PositionBasedExtractorDescription", resourceCulture);
            }
        }
        
        public static string PositionBasedExtractorDisplayName {
            get {
                return ResourceManager.GetString("PositionBasedExtractorDisplayName", resourceCulture);
            }
        }
        
        public static string PositionBasedExtractorIsDeprecated {
            get {
                return ResourceManager.GetString("PositionBasedExtractorIsDeprecated", resourceCulture);
            }
        }
        
        public static string PositionBasedInvalidTemplateFile {
            get {
                return ResourceManager.GetString("PositionBasedInvalidTemplateFile", resourceCulture);
            }
        }
        
        public static string PositionBasedNoTemplatesArePresent {
            get {
                return ResourceManager.GetString("PositionBasedNoTemplatesArePresent", resourceCulture);
            }
        }
        
        public static string PresentClassificationStationDescription {
            get {
                return ResourceManager.GetString("PresentClassificationStationDescription", resourceCulture);
            }
        }
        
        public static string PresentClassificationStationDisplayName {
            get {
                return ResourceManager.GetString("PresentClassificationStationDisplayName", resourceCulture);
            }
        }
        
        public static string PresentValidationStationDescription {
            get {
                return ResourceManager.GetString("PresentValidationStationDescription", resourceCulture);
            }
        }
        
        public static string PresentValidationStationDisplayName {
            get {
                return ResourceManager.GetString("PresentValidationStationDisplayName", resourceCulture);
            }
        }
        
        public static string RegexExtractor_ConfigurationDescription {
            get {
                return ResourceManager.GetString("RegexExtractor_ConfigurationDescription", resourceCulture);
            }
        }
        
        public static string RegexExtractor_ConfigurationDisplayName {
            get {
                return ResourceManager.GetString("RegexExtractor_ConfigurationDisplayName", resourceCulture);
            }
        }
        
        public static string RegexExtractor_MissingConfiguration {
            get {
                return ResourceManager.GetString("RegexExtractor_MissingConfiguration", resourceCulture);
            }
        }
        
        public static string RegexExtractor_MissingTableConfiguration {
            get {
                return ResourceManager.GetString("RegexExtractor_MissingTableConfiguration", resourceCulture);
            }
        }
        
        public static string RegexExtractor_TheConfigurationIsCorrupt {
            get {
                return ResourceManager.GetString("RegexExtractor_TheConfigurationIsCorrupt", resourceCulture);
            }
        }
        
        public static string RegexExtractor_TimeoutInMillisecondsDescription {
            get {
                return ResourceManager.GetString("RegexExtractor_TimeoutInMillisecondsDescription", resourceCulture);
            }
        }
        
        public static string RegexExtractor_TimeoutInMillisecondsDisplayName {
            get {
                return ResourceManager.GetString("RegexExtractor_TimeoutInMillisecondsDisplayName", resourceCulture);
            }
        }
        
        public static string RegexExtractor_UseVisualAlignmentDescription {
            get {
                return ResourceManager.GetString("RegexExtractor_UseVisualAlignmentDescription", resourceCulture);
            }
        }
        
        public static string RegexExtractor_UseVisualAlignmentDisplayName {
            get {
                return ResourceManager.GetString("RegexExtractor_UseVisualAlignmentDisplayName", resourceCulture);
            }
        }
        
        public static string RegexExtractorDescription {
            get {
                return ResourceManager.GetString("RegexExtractorDescription", resourceCulture);
            }
        }
        
        public static string RegexExtractorDisplayName {
            get {
                return ResourceManager.GetString("RegexExtractorDisplayName", resourceCulture);
            }
        }
        
        public static string RemoveDataFromStorageDescription {
            get {
                return ResourceManager.GetString("RemoveDataFromStorageDescription", resourceCulture);
            }
        }
        
        public static string RemoveDataFromStorageDisplayName {
            get {
                return ResourceManager.GetString("RemoveDataFromStorageDisplayName", resourceCulture);
            }
        }
        
        public static string ReportedException {
            get {
                return ResourceManager.GetString("ReportedException", resourceCulture);
            }
        }
        
        public static string StatusMessage {
            get {
                return ResourceManager.GetString("StatusMessage", resourceCulture);
            }
        }
        
        public static string StatusMessageDescription {
            get {
                return ResourceManager.GetString("StatusMessageDescription", resourceCulture);
            }
        }
        
        public static string StorageDetails {
            get {
                return ResourceManager.GetString("StorageDetails", resourceCulture);
            }
        }
        
        public static string TaxonomyDescription {
            get {
                return ResourceManager.GetString("TaxonomyDescription", resourceCulture);
            }
        }
        
        public static string TaxonomyDisplayName {
            get {
                return ResourceManager.GetString("TaxonomyDisplayName", resourceCulture);
            }
        }
        
        public static string TaxonomyNotFoundException {
            get {
                return ResourceManager.GetString("TaxonomyNotFoundException", resourceCulture);
            }
        }
        
        public static string TimeoutMS {
            get {
                return ResourceManager.GetString("TimeoutMS", resourceCulture);
            }
        }
        
        public static string TimeoutMSDescription {
            get {
                return ResourceManager.GetString("TimeoutMSDescription", resourceCulture);
            }
        }
        
        public static string TrainableMustDeriveFromAbstractClasses {
            get {
                return ResourceManager.GetString("TrainableMustDeriveFromAbstractClasses", resourceCulture);
            }
        }
        
        public static string TrainClassifiersScopeDescription {
            get {
                return ResourceManager.GetString("TrainClassifiersScopeDescription", resourceCulture);
            }
        }
        
        public static string TrainClassifiersScopeDisplayName {
            get {
                return ResourceManager.GetString("TrainClassifiersScopeDisplayName", resourceCulture);
            }
        }
        
        public static string TrainExtractorsScopeDescription {
            get {
                return ResourceManager.GetString("TrainExtractorsScopeDescription", resourceCulture);
            }
        }
        
        public static string TrainExtractorsScopeDisplayName {
            get {
                return ResourceManager.GetString("TrainExtractorsScopeDisplayName", resourceCulture);
            }
        }
        
        public static string TypeNotPublicError {
            get {
                return ResourceManager.GetString("TypeNotPublicError", resourceCulture);
            }
        }
        
        public static string UiAutomationTooOld {
            get {
                return ResourceManager.GetString("UiAutomationTooOld", resourceCulture);
            }
        }
        
        public static string UnableToLoadOriginalDocument {
            get {
                return ResourceManager.GetString("UnableToLoadOriginalDocument", resourceCulture);
            }
        }
        
        public static string UnexpectedError {
            get {
                return ResourceManager.GetString("UnexpectedError", resourceCulture);
            }
        }
        
        public static string UnresolvedGenericParametersError {
            get {
                return ResourceManager.GetString("UnresolvedGenericParametersError", resourceCulture);
            }
        }
        
        public static string UpdatedLearningDataDescription {
            get {
                return ResourceManager.GetString("UpdatedLearningDataDescription", resourceCulture);
            }
        }
        
        public static string UpdatedLearningDataDisplayName {
            get {
                return ResourceManager.GetString("UpdatedLearningDataDisplayName", resourceCulture);
            }
        }
        
        public static string ValidatedClassificationResultsDescription {
            get {
                return ResourceManager.GetString("ValidatedClassificationResultsDescription", resourceCulture);
            }
        }
        
        public static string ValidatedClassificationResultsDisplayName {
            get {
                return ResourceManager.GetString("ValidatedClassificationResultsDisplayName", resourceCulture);
            }
        }
        
        public static string ValidatedExtractionResultsDescription {
            get {
                return ResourceManager.GetString("ValidatedExtractionResultsDescription", resourceCulture);
            }
        }
        
        public static string ValidatedExtractionResultsDisplayName {
            get {
                return ResourceManager.GetString("ValidatedExtractionResultsDisplayName", resourceCulture);
            }
        }
        
        public static string ValidateParentError {
            get {
                return ResourceManager.GetString("ValidateParentError", resourceCulture);
            }
        }
        
        public static string ValidationStationInvalidDataException {
            get {
                return ResourceManager.GetString("ValidationStationInvalidDataException", resourceCulture);
            }
        }
        
        public static string WaitForDocumentActionAndResume_ActionOutputDescription {
            get {
                return ResourceManager.GetString("WaitForDocumentActionAndResume_ActionOutputDescription", resourceCulture);
            }
        }
        
        public static string WaitForDocumentActionAndResume_TaxonomyDescription {
            get {
                return ResourceManager.GetString("WaitForDocumentActionAndResume_TaxonomyDescription", resourceCulture);
            }
        }
        
        public static string WaitForDocumentClassificationActionAndResume_AutomaticClassificationResultsDescription {
            get {
                return ResourceManager.GetString("WaitForDocumentClassificationActionAndResume_AutomaticClassificationResultsDescr" +
                        "iption", resourceCulture);
            }
        }
        
        public static string WaitForDocumentClassificationActionAndResume_ValidatedClassificationResultsDescription {
            get {
                return ResourceManager.GetString("WaitForDocumentClassificationActionAndResume_ValidatedClassificationResultsDescri" +
                        "ption", resourceCulture);
            }
        }
        
        public static string WaitForDocumentClassificationActionAndResumeActivityName {
            get {
                return ResourceManager.GetString("WaitForDocumentClassificationActionAndResumeActivityName", resourceCulture);
            }
        }
        
        public static string WaitForDocumentClassificationActionAndResumeDescription {
            get {
                return ResourceManager.GetString("WaitForDocumentClassificationActionAndResumeDescription", resourceCulture);
            }
        }
        
        public static string WaitForDocumentValidationActionAndResume_AutomaticExtractionResultsDescription {
            get {
                return ResourceManager.GetString("WaitForDocumentValidationActionAndResume_AutomaticExtractionResultsDescription", resourceCulture);
            }
        }
        
        public static string WaitForDocumentValidationActionAndResume_ValidatedExtractionResultsDescription {
            get {
                return ResourceManager.GetString("WaitForDocumentValidationActionAndResume_ValidatedExtractionResultsDescription", resourceCulture);
            }
        }
        
        public static string WaitForDocumentValidationActionAndResumeActivityName {
            get {
                return ResourceManager.GetString("WaitForDocumentValidationActionAndResumeActivityName", resourceCulture);
            }
        }
        
        public static string WaitForDocumentValidationActionAndResumeDescription {
            get {
                return ResourceManager.GetString("WaitForDocumentValidationActionAndResumeDescription", resourceCulture);
            }
        }
        
        public static string ClassifierFileDescription {
            get {
                return ResourceManager.GetString("ClassifierFileDescription", resourceCulture);
            }
        }
        
        public static string ClassifierFileNameDisplayName {
            get {
                return ResourceManager.GetString("ClassifierFileNameDisplayName", resourceCulture);
            }
        }
        
        public static string ClassifierNotFoundException {
            get {
                return ResourceManager.GetString("ClassifierNotFoundException", resourceCulture);
            }
        }
        
        public static string ClassifyDocumentDescription {
            get {
                return ResourceManager.GetString("ClassifyDocumentDescription", resourceCulture);
            }
        }
        
        public static string ClassifyDocumentNameDisplayName {
            get {
                return ResourceManager.GetString("ClassifyDocumentNameDisplayName", resourceCulture);
            }
        }
        
        public static string ClassifyResultDescription {
            get {
                return ResourceManager.GetString("ClassifyResultDescription", resourceCulture);
            }
        }
        
        public static string DataNameDisplayName {
            get {
                return ResourceManager.GetString("DataNameDisplayName", resourceCulture);
            }
        }
        
        public static string DefinitionFilesDescription {
            get {
                return ResourceManager.GetString("DefinitionFilesDescription", resourceCulture);
            }
        }
        
        public static string DefinitionFilesNameDisplayName {
            get {
                return ResourceManager.GetString("DefinitionFilesNameDisplayName", resourceCulture);
            }
        }
        
        public static string DefinitionNotFoundException {
            get {
                return ResourceManager.GetString("DefinitionNotFoundException", resourceCulture);
            }
        }
        
        public static string DocumentNameDisplayName {
            get {
                return ResourceManager.GetString("DocumentNameDisplayName", resourceCulture);
            }
        }
        
        public static string ExportDocumentDescription {
            get {
                return ResourceManager.GetString("ExportDocumentDescription", resourceCulture);
            }
        }
        
        public static string ExportDocumentNameDisplayName {
            get {
                return ResourceManager.GetString("ExportDocumentNameDisplayName", resourceCulture);
            }
        }
        
        public static string ExportFormatDescription {
            get {
                return ResourceManager.GetString("ExportFormatDescription", resourceCulture);
            }
        }
        
        public static string ExportNameDescription {
            get {
                return ResourceManager.GetString("ExportNameDescription", resourceCulture);
            }
        }
        
        public static string ExportNameDisplayName {
            get {
                return ResourceManager.GetString("ExportNameDisplayName", resourceCulture);
            }
        }
        
        public static string ExportPathDescription {
            get {
                return ResourceManager.GetString("ExportPathDescription", resourceCulture);
            }
        }
        
        public static string ExportPathNameDisplayName {
            get {
                return ResourceManager.GetString("ExportPathNameDisplayName", resourceCulture);
            }
        }
        
        public static string FieldFullNameDescription {
            get {
                return ResourceManager.GetString("FieldFullNameDescription", resourceCulture);
            }
        }
        
        public static string FieldFullNameDisplayName {
            get {
                return ResourceManager.GetString("FieldFullNameDisplayName", resourceCulture);
            }
        }
        
        public static string FieldNameDescription {
            get {
                return ResourceManager.GetString("FieldNameDescription", resourceCulture);
            }
        }
        
        public static string FieldNameDisplayName {
            get {
                return ResourceManager.GetString("FieldNameDisplayName", resourceCulture);
            }
        }
        
        public static string FieldNameException {
            get {
                return ResourceManager.GetString("FieldNameException", resourceCulture);
            }
        }
        
        public static string FieldResultDescription {
            get {
                return ResourceManager.GetString("FieldResultDescription", resourceCulture);
            }
        }
        
        public static string FileNameDisplayName {
            get {
                return ResourceManager.GetString("FileNameDisplayName", resourceCulture);
            }
        }
        
        public static string FlexiCaptureSessionDescription {
            get {
                return ResourceManager.GetString("FlexiCaptureSessionDescription", resourceCulture);
            }
        }
        
        public static string FlexiCaptureSessionNameDisplayName {
            get {
                return ResourceManager.GetString("FlexiCaptureSessionNameDisplayName", resourceCulture);
            }
        }
        
        public static string FormatNameDisplayName {
            get {
                return ResourceManager.GetString("FormatNameDisplayName", resourceCulture);
            }
        }
        
        public static string GetFieldDescription {
            get {
                return ResourceManager.GetString("GetFieldDescription", resourceCulture);
            }
        }
        
        public static string GetFieldNameDisplayName {
            get {
                return ResourceManager.GetString("GetFieldNameDisplayName", resourceCulture);
            }
        }
        
        public static string GetTableDescription {
            get {
                return ResourceManager.GetString("GetTableDescription", resourceCulture);
            }
        }
        
        public static string GetTableNameDisplayName {
            get {
                return ResourceManager.GetString("GetTableNameDisplayName", resourceCulture);
            }
        }
        
        public static string InputDocumentDescription {
            get {
                return ResourceManager.GetString("InputDocumentDescription", resourceCulture);
            }
        }
        
        public static string LoadDataDescription {
            get {
                return ResourceManager.GetString("LoadDataDescription", resourceCulture);
            }
        }
        
        public static string LoadDocumentDescription {
            get {
                return ResourceManager.GetString("LoadDocumentDescription", resourceCulture);
            }
        }
        
        public static string LoadDocumentNameDisplayName {
            get {
                return ResourceManager.GetString("LoadDocumentNameDisplayName", resourceCulture);
            }
        }
        
        public static string LoadFileDescription {
            get {
                return ResourceManager.GetString("LoadFileDescription", resourceCulture);
            }
        }
        
        public static string LoadResultDescription {
            get {
                return ResourceManager.GetString("LoadResultDescription", resourceCulture);
            }
        }
        
        public static string NoClassifierException {
            get {
                return ResourceManager.GetString("NoClassifierException", resourceCulture);
            }
        }
        
        public static string NoTemplatesException {
            get {
                return ResourceManager.GetString("NoTemplatesException", resourceCulture);
            }
        }
        
        public static string ProcessDocumentDescription {
            get {
                return ResourceManager.GetString("ProcessDocumentDescription", resourceCulture);
            }
        }
        
        public static string ProcessDocumentNameDisplayName {
            get {
                return ResourceManager.GetString("ProcessDocumentNameDisplayName", resourceCulture);
            }
        }
        
        public static string ProcessResultDescription {
            get {
                return ResourceManager.GetString("ProcessResultDescription", resourceCulture);
            }
        }
        
        public static string ResultNameDisplayName {
            get {
                return ResourceManager.GetString("ResultNameDisplayName", resourceCulture);
            }
        }
        
        public static string SessionBodyName {
            get {
                return ResourceManager.GetString("SessionBodyName", resourceCulture);
            }
        }
        
        public static string SourceDocumentDescription {
            get {
                return ResourceManager.GetString("SourceDocumentDescription", resourceCulture);
            }
        }
        
        public static string SourceDocumentNameDisplayName {
            get {
                return ResourceManager.GetString("SourceDocumentNameDisplayName", resourceCulture);
            }
        }
        
        public static string TableNameDescription {
            get {
                return ResourceManager.GetString("TableNameDescription", resourceCulture);
            }
        }
        
        public static string TableNameDisplayName {
            get {
                return ResourceManager.GetString("TableNameDisplayName", resourceCulture);
            }
        }
        
        public static string TableNameException {
            get {
                return ResourceManager.GetString("TableNameException", resourceCulture);
            }
        }
        
        public static string TableResultDescription {
            get {
                return ResourceManager.GetString("TableResultDescription", resourceCulture);
            }
        }
        
        public static string ValidateDocumentDescription {
            get {
                return ResourceManager.GetString("ValidateDocumentDescription", resourceCulture);
            }
        }
        
        public static string ValidateDocumentNameDisplayName {
            get {
                return ResourceManager.GetString("ValidateDocumentNameDisplayName", resourceCulture);
            }
        }
        
        public static string ValidateDocumentPropertyDescription {
            get {
                return ResourceManager.GetString("ValidateDocumentPropertyDescription", resourceCulture);
            }
        }
        
        public static string ValidateResultDescription {
            get {
                return ResourceManager.GetString("ValidateResultDescription", resourceCulture);
            }
        }
    }
}
