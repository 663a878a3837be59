/*
 * Classifies a document by keywords, or updates a keyword learning file from human-validated
 * results, as a workflow activity. Design-time validation checks which of the two learning inputs
 * is set, and the rule depends on whether the parent is a train-classifiers scope. At run time
 * ExecuteAsync reads the text, the document object model and the validated data. With no validated
 * data, it builds a keyword provider from inline data or from a file and runs the keyword engine
 * over the requested document types. Otherwise it feeds each validated result into a learning
 * manager bound to the learning file. The delegate it returns writes any result when the activity
 * completes.
 */
using System;
using System.Activities;
using System.Activities.Validation;
using System.Collections.Immutable;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Training;
using UiPath.IntelligentOCR.Activities.Constraints;
using UiPath.IntelligentOCR.Activities.Training;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordLearning;
using UiPath.TorvaVio.DocumentClassification.Mappers;
using UiPath.TorvaVio.DocumentClassification.Storage;
using KeywordClassificationEngine = UiPath.TorvaVio.DocumentClassification.Classification.KeywordClassification.KeywordBasedClassifier;

namespace UiPath.IntelligentOCR.Activities.DocumentClassification
{
    /// <summary>
    /// Allowed only under a classify-document scope or a train-classifiers scope. Whether it
    /// classifies or learns is decided at run time by whether HumanValidatedData is null, not by
    /// the parent type.
    /// </summary>
    [LocalizedDisplayName("KeywordBasedClassifierDisplayName")]
    [LocalizedDescription("KeywordBasedClassifierDescription")]
    public class KeywordBasedClassifier : TrainableClassifierAsyncTaskActivity, ITrainableActivity, IPersistedActivity
    {
        /// <summary>
        /// Path of the keyword learning file. Whenever it is read at run time it must name an
        /// existing file, and it is mandatory when HumanValidatedData is supplied.
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("LearningFilePathDisplayName")]
        [LocalizedDescription("LearningFilePathDescription")]
        public InArgument<string> LearningFilePath { get; set; }

        /// <summary>
        /// Keyword learning content given inline. When it is non-null at run time, LearningFilePath
        /// is not read at all during classification.
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("LearningDataDisplayName")]
        [LocalizedDescription("LearningDataDescription")]
        public InArgument<string> LearningData { get; set; }

        public KeywordBasedClassifier()
        {
            // The constraint message joins both scope display names with " or " and inserts them
            // into the localized parent error.
            Constraints.Add(ParentConstraint.CheckThatParentsAreOfType<KeywordBasedClassifier>(new Type[] { typeof(ClassifyDocumentScope), typeof(TrainClassifiersScope) },
              string.Format(CultureInfo.CurrentCulture, UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.ValidateParentError,
              string.Format(CultureInfo.CurrentCulture, string.Join(" or ", new[]
              {
                  UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.ClassifyDocumentScopeDisplayName,
                  UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.TrainClassifiersScopeDisplayName
              })))));
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // GetParentActivity yields null when there is no parent or the property cannot be
            // found, and that case falls into the else branch.
            var parent = GetParentActivity();
            if (parent != null && parent.GetType() == typeof(TrainClassifiersScope))
            {
                var ignoredWarning = string.Format(UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.ArgumentIgnoredWarning,
                    UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.LearningDataDisplayName);
                var deprecatedWarning = string.Format(UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.DeprecatedActivityUsageWarning,
                    UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.KeywordBasedClassifierDisplayName,
                    UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.KeywordBasedClassifierTrainerDisplayName);
                // The true flag makes this combined message a warning, not an error. It says that
                // LearningData is ignored here and that the activity is deprecated in favour of
                // the trainer activity.
                metadata.AddValidationError(new ValidationError(string.Format("{0}. {1}", ignoredWarning, deprecatedWarning), true));

                // Under the training scope only the file path can feed learning, so its expression
                // is still required.
                if (LearningFilePath?.Expression == null)
                {
                    metadata.AddValidationError(UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.MissingLearningPathException);
                }
            }
            else
            {
                var hasLearningFilePath = LearningFilePath?.Expression != null;
                var hasLearningData = LearningData?.Expression != null;
                // Comparing the two booleans catches both bad cases at once: both set or both
                // empty gives equal values and raises the error, while exactly one set passes.
                if (hasLearningFilePath == hasLearningData)
                {
                    metadata.AddValidationError(string.Format(UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.OneAndOnlyOneFieldMustBeFilledIn,
                        UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.LearningFilePathDisplayName,
                        UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.LearningDataDisplayName));
                }
            }
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // All three inputs are read before branching, so a missing text or DOM throws even in
            // learning mode.
            var text = GetText(context);
            var tokenizedDocument = GetDom(context);
            var humanValidatedData = HumanValidatedData.Get(context);

            if (humanValidatedData == null)
            {
                var (learningData, learningPath) = GetLearningDataAndLearningPath(context);
                IKeywordProvider keywordProvider;
                // Inline data wins when present. The path is only filled when the inline data was
                // null, and by then GetLearningPath has confirmed the file exists.
                if (learningData != null)
                {
                    keywordProvider = new StringKeywordProvider(learningData);
                }
                else
                {
                    keywordProvider = new FileKeywordProvider(learningPath);
                }

                // Only the ids are handed to the engine; for example, types with ids "inv" and
                // "rcpt" become an immutable array of those two strings. GetDocumentTypes throws
                // when none are configured.
                var documentTypeIds = GetDocumentTypes(context).Select(d => d.DocumentTypeId).ToImmutableArray();
                var classifier = new KeywordClassificationEngine(keywordProvider, documentTypeIds);
                // The operation context is keyed by the DOM's document id and carries the
                // activity's cancellation token.
                var dataPoint = await classifier.ExtractDocumentTypes(tokenizedDocument, text, new OperationContext(tokenizedDocument.DocumentId, cancellationToken));

                // A null data point means no type was chosen and yields an empty Classifications
                // array rather than null; otherwise there is exactly one classification.
                var finalResult = new ClassifierResult
                {
                    Classifications = dataPoint == null
                        ? new ClassificationResult[0]
                        : new[] { DocumentTypeDataPointMapper.Map(dataPoint) }
                };
                // The result is computed now but written to the out argument only in the
                // completion context passed to the delegate.
                return (endContext) => ClassifierResult.Set(endContext, finalResult);
            }

            // In learning mode the path is mandatory and must point to an existing file;
            // LearningData is not consulted.
            var learningFilePath = GetLearningPath(context, true);
            // Updates are awaited one at a time, one per validated result, all against the same
            // tokenized document. The manager is disposed after the loop ends.
            using (var keywordsLearningManager = new KeywordLearningManager(new FileKeywordProvider(learningFilePath)))
            {
                foreach (var extractionResult in humanValidatedData)
                {
                    await keywordsLearningManager.UpdateLearningInformation(ResultsMapper.Map(extractionResult), tokenizedDocument);
                }

                // Learning produces no ClassifierResult, so the completion delegate does nothing.
                return (endContext) => { };
            }
        }

        private UiPath.TorvaVio.Data.DocumentModel.TokenizedDocument GetDom(ActivityContext context)
        {
            // Two failures are told apart: a missing DOM argument, and a DOM that the mapper turns
            // into null, which is reported as invalid data.
            var tokenizedDocument = UiPath.TorvaVio.Data.DocumentModel.DocumentMapper.Map(DocumentObjectModel.Get(context) ?? throw new ArgumentException(UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.MissingDomException));
            if (tokenizedDocument == null)
            {
                throw new ArgumentException(string.Format(UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.ValidationStationInvalidDataException, "DocumentObjectModel"));
            }

            return tokenizedDocument;
        }

        private ClassifierDocumentType[] GetDocumentTypes(ActivityContext context)
        {
            var documentTypes = DocumentTypes.Get(context);
            // Both null and an empty array count as missing document types.
            if (documentTypes == null || !documentTypes.Any())
            {
                throw new ArgumentException(UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.MissingDocumentTypes);
            }
            return documentTypes;
        }

        private string GetText(ActivityContext context)
        {
            return DocumentText.Get(context) ?? throw new ArgumentException(UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.MissingTextException);
        }

        /// <summary>
        /// The mandatory flag only adds the null check. File.Exists runs in both modes, and since
        /// it returns false for null, a null path also ends in InvalidPathException when not
        /// mandatory.
        /// </summary>
        private string GetLearningPath(ActivityContext context, bool mandatory = false)
        {
            var learningPath = LearningFilePath.Get(context);
            if (mandatory && learningPath == null)
            {
                throw new ArgumentException(UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.MissingLearningPathException);
            }

            if (!File.Exists(learningPath))
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.InvalidPathException, learningPath));
            }

            return learningPath;
        }

        private object GetParentActivity()
        {
            // Reads Activity.Parent by reflection, including non-public members. It returns null
            // when the property is not found or the activity has no parent.
            return typeof(Activity).GetProperty("Parent", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(this);
        }

        /// <summary>
        /// Returns either the inline data with a null path, or null data with a checked path; it
        /// never returns both filled.
        /// </summary>
        private (string learningData, string learningPath) GetLearningDataAndLearningPath(AsyncCodeActivityContext context)
        {
            var learningData = LearningData.Get(context);
            string learningPath = null;
            if (learningData == null)
            {
                learningPath = GetLearningPath(context, false);
            }

            if (learningData == null && learningPath == null)
            {
                throw new ArgumentNullException(string.Format(UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.OneAndOnlyOneFieldMustBeFilledIn,
                    UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.LearningFilePathDisplayName,
                    UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.LearningDataDisplayName));
            }

            return (learningData, learningPath);
        }
    }
}
