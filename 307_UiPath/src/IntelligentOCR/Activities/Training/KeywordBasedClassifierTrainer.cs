using System;
using System.Activities;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.DocumentProcessing.Contracts.Training;
using UiPath.IntelligentOCR.Activities.Constraints;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordLearning;
using UiPath.TorvaVio.DocumentClassification.Storage;
using UiPath.TorvaVio.Utils;
using Resources = UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities;

namespace UiPath.IntelligentOCR.Activities.Training
{
    /// <summary>
    /// This activity trains learning files for Keyword-based document classifiers, using the entire
    /// documents data from the provided extraction results.
    /// </summary>
    [LocalizedDisplayName(nameof(Resources.KeywordBasedClassifierTrainerDisplayName))]
    [LocalizedDescription(nameof(Resources.KeywordBasedClassifierTrainerDescription))]
    public class KeywordBasedClassifierTrainer : ClassifierTrainerAsyncTaskActivity
    {
        /// <summary>
        /// Gets or sets the learning file path for this Keyword-based classifier. The file must exist.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.LearningFilePathDisplayName))]
        [LocalizedDescription(nameof(Resources.LearningFilePathDescription))]
        public InArgument<string> LearningFilePath { get; set; }

        /// <summary>
        /// Contains the learning data retrieved by the trainer.
        /// </summary>
        [LocalizedCategory(nameof(Resources.InputOutput))]
        [LocalizedDisplayName(nameof(Resources.LearningDataDisplayName))]
        [LocalizedDescription(nameof(Resources.LearningDataDescription))]
        public InOutArgument<string> LearningData { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public KeywordBasedClassifierTrainer()
        {
            // The trainer can only run inside a Train Classifiers Scope, which supplies its
            // validated data, text and document model through the delegate arguments.
            Constraints.Add(ParentConstraint.CheckThatParentsAreOfType<KeywordBasedClassifierTrainer>(new Type[]
                {
                    typeof(TrainClassifiersScope),
                }, string.Format(CultureInfo.CurrentCulture, Resources.ValidateParentError,
                    Resources.TrainClassifiersScopeDisplayName)));
        }

        /// <summary>
        /// Validates the input fields: either LearningFilePath or LearningData should be filled in, not both.
        /// This is because the trainer has to either write the learning data to the specified input file path,
        /// or set it in the LearningData field, so both fields cannot be filled in at the same time.
        /// </summary>
        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Exactly one of the two fields must be bound; binding both or neither is a
            // design-time error, since the trainer either updates a file or returns updated data
            // through LearningData.
            if ((LearningFilePath?.Expression != null && LearningData?.Expression != null) ||
                (LearningFilePath?.Expression == null && LearningData?.Expression == null))
            {
                metadata.AddValidationError(string.Format(Resources.OneAndOnlyOneFieldMustBeFilledIn,
                    Resources.LearningFilePathDisplayName, Resources.LearningDataDisplayName));
            }
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(
            AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // When LearningData holds a value the file path is never read; otherwise the file must
            // exist or an ArgumentException is thrown before any training happens.
            var (learningData, learningPath) = GetLearningDataAndLearningPath(context);
            var rawData = GetHumanValidatedData(context);
            IKeywordProvider trainingProvider = learningData != null
                ? new StringKeywordProvider(learningData)
                : (IKeywordProvider)new FileKeywordProvider(learningPath);
            // The manager is disposed when ExecuteAsync completes, so only the string it returned
            // is carried into the completion callback.
            using var keywordsLearningMananger = new KeywordLearningManager(trainingProvider);
            string updatedTrainingConfiguration = null;
            var dom = GetDom(context);
            // Each validated result updates the same learning data in turn, and only the
            // configuration returned by the last update is kept; with an empty array it stays
            // null.
            foreach (var result in rawData)
            {
                updatedTrainingConfiguration =
                    await keywordsLearningMananger.UpdateLearningInformation(result.Map(), dom);
            }

            // The argument is set in the completion callback because workflow arguments are
            // written through the end context, not from the background task.
            return (endContext) =>
            {
                // In file mode LearningData is set to null, since the updated data went to the
                // file; in string mode it receives the updated configuration.
                LearningData.Set(endContext, learningData == null ? null : updatedTrainingConfiguration);
            };
        }

        /// <summary>
        /// Throws when the document object model is missing or cannot be mapped to a tokenized
        /// document, so training never runs without one.
        /// </summary>
        private TokenizedDocument GetDom(ActivityContext context)
        {
            var modelDom = DocumentObjectModel.Get(context);
            if (modelDom == null)
            {
                throw new ArgumentException(Resources.MissingDomException);
            }

            var dom = modelDom.Map();
            if (dom == null)
            {
                throw new ArgumentException(string.Format(Resources.ValidationStationInvalidDataException,
                    nameof(DocumentObjectModel)));
            }

            return dom;
        }

        /// <summary>
        /// Returns the learning path to be used by the trainer. Globally, this path belongs either to the file where
        /// the trainer should write the learning data, or the initial file to start the learning process from.
        /// </summary>
        private string GetLearningPath(ActivityContext context)
        {
            var learningPath = LearningFilePath.Get(context);

            // A null or empty path also fails this check, so an unbound path surfaces here as an
            // invalid-path error.
            if (!File.Exists(learningPath))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.CurrentCulture, Resources.InvalidPathException, learningPath));
            }

            return learningPath;
        }

        private (string learningData, string learningPath)
            GetLearningDataAndLearningPath(AsyncCodeActivityContext context)
        {
            var learningData = LearningData.Get(context);
            string learningPath = null;
            if (learningData == null)
            {
                learningPath = GetLearningPath(context);
            }

            // Runtime guard matching the design-time rule; with the branch above only the case
            // where both are null can reach it, and GetLearningPath has already thrown by then.
            if ((learningData == null && learningPath == null) || (learningData != null && learningPath != null))
            {
                throw new ArgumentNullException(string.Format(Resources.OneAndOnlyOneFieldMustBeFilledIn,
                    Resources.LearningFilePathDisplayName, Resources.LearningDataDisplayName));
            }

            return (learningData, learningPath);
        }

        private ExtractionResult[] GetHumanValidatedData(ActivityContext context)
        {
            // A null array is rejected; an empty array is passed on and leads to no updates.
            return HumanValidatedData.Get(context) ?? throw new ArgumentException(Resources.MissingHumanValidatedData);
        }
    }
}
