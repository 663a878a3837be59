using System;
using System.Activities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.DocumentProcessing.Contracts.Training;
using UiPath.IntelligentOCR.Activities.Constraints;
using UiPath.IntelligentOCR.Activities.DataExtraction.Validation;
using UiPath.IntelligentOCR.Activities.DocumentClassification.TaxonomyMappings;
using UiPath.IntelligentOCR.Activities.Prerequisites;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.Utils;
using Resources = UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities;

namespace UiPath.IntelligentOCR.Activities.Training
{
    /// <summary>
    /// This activity acts as a orchestrator scope that calls trainer activities in which various classifiers (like ML-Classifiers, Keyword-based-Classifiers) can be trained and improved for data retrieval. The Validate Data Extraction result is typically provided as input.
    /// </summary>
    [LocalizedDisplayName(nameof(Resources.TrainClassifiersScopeDisplayName))]
    [LocalizedDescription(nameof(Resources.TrainClassifiersScopeDescription))]
    public class TrainClassifiersScope : TrainingScopeBase<ITrainableClassifierActivity>
    {
        /// <summary>
        /// Gets or sets the extraction result from a validated document. Either the whole extraction result or the
        /// associated classification result must be filled in, but not both!
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.HumanValidatedDataDisplayName))]
        [LocalizedDescription(nameof(Resources.HumanValidatedDataDescription))]
        public InArgument<ExtractionResult> HumanValidatedData { get; set; }

        /// <summary>
        /// Gets or sets the taxonomy used for working with the other document types.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.TaxonomyDisplayName))]
        [LocalizedDescription(nameof(Resources.TaxonomyDescription))]
        public InArgument<DocumentTaxonomy> Taxonomy { get; set; }

        /// <summary>
        /// Gets or sets the Human validated classification data, from a particular taxonomy. Either the whole extraction
        /// result or the associated classification result must be filled in, but not both!
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.HumanValidatedClassificationDataDisplayName))]
        [LocalizedDescription(nameof(Resources.HumanValidatedClassificationDataDescription))]
        public InArgument<ClassificationResult[]> HumanValidatedClassificationData { get; set; }

        private readonly IFileTaxonomyProvider _fileTaxonomyProvider;

        internal TrainClassifiersScope(IFileTaxonomyProvider fileTaxonomyProvider)
        {
            _fileTaxonomyProvider = fileTaxonomyProvider;
            // Prerequisites are registered with the same provider used for validation, so both
            // read the same taxonomy store.
            ActivityPrerequisites.Initialize(new TaxonomyStoragePrerequisite(_fileTaxonomyProvider));
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TrainClassifiersScope() : this(new FileTaxonomyProvider(Path.GetFullPath(@"DocumentProcessing\taxonomy.json")))
        {
        }

        /// <summary>
        /// Trainers of these types are accepted as private children of the scope.
        /// </summary>
        protected override Type[] GetAcceptedPrivateChildrenTypes()
        {
            return new[]
            {
                typeof(ClassifierTrainerAsyncTaskActivity), typeof(DocumentClassification.TrainableClassifierAsyncTaskActivity)
            };
        }

        protected override Type[] GetAcceptedPublicChildrenTypes()
        {
            return new[]
            {
                typeof(TrainableClassifierCodeActivity),
                typeof(TrainableClassifierAsyncCodeActivity),
                typeof(TrainableClassifierNativeActivity),
            };
        }

        /// <summary>
        /// Exactly one input source is set at this point; classification results are converted into
        /// extraction results against the supplied taxonomy so every trainer receives the same
        /// shape of data.
        /// </summary>
        protected override ExtractionResult[] PrepareTrainableInput(NativeActivityContext context)
        {
            var (humanValidatedExtractionResult, humanValidatedClassificationData, taxonomy) =
                GetHumanValidatedData(context);
            ExtractionResult[] trainableActivityInput;
            //HumanValidatedClassificationData[] the parent activity is asking for the ML classifier
            //with the structure of the new Taxonomy
            if (humanValidatedExtractionResult == null)
            {
                // One extraction result is produced per classification result, in the same order;
                // an empty array yields an empty input.
                trainableActivityInput = humanValidatedClassificationData.Select(h =>
                    h.AsExtractionResult(taxonomy)).ToArray();
            }
            else
            {
                //the trainer will be feed with the generic Extraction Result feature
                trainableActivityInput = new[] { humanValidatedExtractionResult };
            }

            return trainableActivityInput;
        }

        /// <summary>
        /// Binds the trainer's arguments to delegate arguments so the scope can pass the text,
        /// document model, path and validated data each time it invokes the trainer.
        /// </summary>
        protected override System.Activities.ActivityAction<string, Document, string, ExtractionResult[]>
            CreateActivityAction(ITrainableClassifierActivity trainable, NativeActivityMetadata metadata)
        {
            var text = new DelegateInArgument<string>("DocumentText");
            var dom = new DelegateInArgument<Document>("DocumentObjectModel");
            var path = new DelegateInArgument<string>("DocumentPath");
            var validatedData = new DelegateInArgument<ExtractionResult[]>("HumanValidatedData");

            trainable.DocumentText = text;
            trainable.DocumentObjectModel = dom;
            trainable.DocumentPath = path;
            trainable.HumanValidatedData = validatedData;

            var action = new System.Activities.ActivityAction<string, Document, string, ExtractionResult[]>
            {
                Argument1 = text,
                Argument2 = dom,
                Argument3 = path,
                Argument4 = validatedData,
                Handler = trainable as System.Activities.Activity,
            };

            // The delegate must be registered with the metadata or the runtime will not schedule
            // the trainer as a child.
            metadata.AddDelegate(action);
            return action;
        }

        protected override void OnCacheMetadataValidate(NativeActivityMetadata metadata)
        {
            base.OnCacheMetadataValidate(metadata);

            var config = GetConfiguration();

            //0. All trainable activities must have the PersistenceId configured
            foreach (var trainable in Trainables)
            {
                // A trainer without a PersistenceId, or whose id has no entry in the taxonomy
                // mappings, cannot be routed any documents, so it is reported as unconfigured.
                if (string.IsNullOrWhiteSpace(trainable.PersistenceId) ||
                    !config.TaxonomyMappings.ContainsKey(trainable.PersistenceId))
                {
                    metadata.AddValidationError(string.Format(Resources.PleaseConfigureAllClassifiers,
                        ((Activity)trainable).DisplayName));
                }
            }

            //1. Preconditions
            var taxonomy = _fileTaxonomyProvider.GetCachedTaxonomy();
            // The configuration is checked against the cached taxonomy so mappings to document
            // types that no longer exist are reported at design time.
            if (!TaxonomyConfigurationValidator.IsValid(config, taxonomy,
                Resources.TrainClassifiersScopeDisplayName, out var errorMessage))
            {
                metadata.AddValidationError(errorMessage);
            }

            // Same one-of-two rule as at runtime: either the full extraction result or the
            // classification results, never both or neither.
            if ((HumanValidatedData?.Expression != null && HumanValidatedClassificationData?.Expression != null) ||
                (HumanValidatedData?.Expression == null && HumanValidatedClassificationData?.Expression == null))
            {
                metadata.AddValidationError(string.Format(Resources.OneAndOnlyOneFieldMustBeFilledIn,
                    Resources.HumanValidatedDataDisplayName, Resources.HumanValidatedClassificationDataDisplayName));
            }

            if (HumanValidatedClassificationData?.Expression != null)
            {
                // Classification results carry only document type ids, so a taxonomy is needed to
                // turn them into extraction results.
                if (Taxonomy?.Expression == null)
                {
                    metadata.AddValidationError(Resources.TaxonomyNotFoundException);
                }
            }
        }

        /// <summary>
        /// Determines whether the trainer should be invoked for a certain configured
        /// TaxonomyMapping. This will be useful in determining the human-validated training data
        /// that should be passed to the trainer for the corresponding trainer activity.
        /// </summary>
        /// <param name="trainableActivity">The trainer activity</param>
        /// <param name="input">The existing data</param>
        /// <param name="trainableActivityInput">The resulting training data that should be passed to the trainer</param>
        /// <returns>True if the trainer should be called for its designated TaxonomyMapping, False otherwise</returns>
        protected override bool ShouldBeInvoked(ITrainableClassifierActivity trainableActivity,
            ExtractionResult[] input, out ExtractionResult[] trainableActivityInput)
        {
            var config = GetConfiguration();
            var inputs = new List<ExtractionResult>();
            // A trainer with no mapping for its PersistenceId is skipped and receives an empty
            // input.
            if (!config.TaxonomyMappings.TryGetValue(trainableActivity.PersistenceId,
                out var trainableTaxonomy))
            {
                trainableActivityInput = inputs.ToArray();
                return false;
            }

            // Only documents whose type is mapped for this classifier are passed on; for example,
            // with three inputs of which one type is mapped, the trainer receives one clone.
            foreach (var dataResult in input)
            {
                var docTypeId = dataResult.ResultsDocument.DocumentTypeId;

                var docTypeMapping =
                    trainableTaxonomy.DocumentTypeMappings.Values.FirstOrDefault(m =>
                       m.IsDocumentTypeIdMapped && m.OriginalDocumentTypeId == docTypeId);
                if (docTypeMapping != null)
                {
                    // The result is cloned before its document type id is rewritten, so the shared
                    // input seen by other trainers keeps the original id.
                    var dataResultClone = dataResult.Clone();
                    // The classifier's own normalized type id is used when one is configured;
                    // otherwise the original id is kept.
                    dataResultClone.ResultsDocument.DocumentTypeId = !string.IsNullOrEmpty(docTypeMapping.ClassifierDocumentTypeId)
                        ? ClassifierTaxonomyConfiguration.NormalizeId(docTypeMapping.ClassifierDocumentTypeId)
                        : docTypeId;
                    inputs.Add(dataResultClone);
                }
            }

            trainableActivityInput = inputs.ToArray();
            // The trainer is invoked only when at least one document mapped to it.
            return inputs.Any();
        }

        private ClassifierTaxonomyConfiguration GetConfiguration()
        {
            // The configuration is deserialized again on every call, so each caller works on its
            // own copy.
            return SerializationUtils.DeserializeFromString<ClassifierTaxonomyConfiguration>(TaxonomyConfiguration);
        }

        private (ExtractionResult extractionResult, ClassificationResult[] classificationResults, DocumentTaxonomy
            taxonomy) GetHumanValidatedData(
                NativeActivityContext context)
        {
            var humanValidatedExtractionResult = HumanValidatedData.Get(context);
            DocumentTaxonomy taxonomy = null;
            ClassificationResult[] humanValidatedClassificationData = null;
            // The classification results and taxonomy are read only when no extraction result is
            // given, so a bound extraction result always takes precedence.
            if (humanValidatedExtractionResult == null)
            {
                humanValidatedClassificationData = HumanValidatedClassificationData.Get(context);
                taxonomy = Taxonomy.Get(context);
            }

            if (humanValidatedExtractionResult == null && humanValidatedClassificationData == null)
            {
                throw new ArgumentNullException(string.Format(Resources.OneAndOnlyOneFieldMustBeFilledIn,
                    Resources.HumanValidatedDataDisplayName, Resources.HumanValidatedClassificationDataDisplayName));
            }

            // Classification results without a taxonomy cannot be converted, so execution fails
            // here rather than in PrepareTrainableInput.
            if (humanValidatedClassificationData != null && taxonomy == null)
            {
                throw new ArgumentNullException(Resources.TaxonomyNotFoundException);
            }

            return (humanValidatedExtractionResult, humanValidatedClassificationData, taxonomy);
        }
    }
}
