/*
 * Trains keyword-based document classification from human-validated extraction results and returns
 * the updated learning data as a string. The learning data comes from the LearningData string, or,
 * when that is null, from an existing file at LearningFilePath. That choice decides which
 * IKeywordVectorProvider backs the KeywordVectorLearningManager. The validated results and the
 * document object model are mapped to the TorvaVio models before the manager updates its
 * information. The resulting string is written back to LearningData on completion, even when the
 * input came from a file.
 */
using System;
using System.Activities;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IntelligentOCR.Activities.Constraints;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning;
using UiPath.TorvaVio.DocumentClassification.Storage;
using UiPath.TorvaVio.Utils;
using DocumentTaxonomy = UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentTaxonomy;
using SmartResultsMapper = UiPath.TorvaVio.Data.Extraction.ResultsMapper;
using SmartDocumentMapper = UiPath.TorvaVio.Data.DocumentModel.DocumentMapper;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Data.DocumentModel;
using Newtonsoft.Json;
using System.Collections.Immutable;

namespace UiPath.IntelligentOCR.Activities.Training
{
    [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.IntelligentKeywordClassifierTrainerDisplayName))]
    [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.IntelligentKeywordClassifierTrainerDescription))]
    public class IntelligentKeywordClassifierTrainer : ClassifierTrainerAsyncTaskActivity
    {
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.LearningFilePathDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.LearningFilePathDescription))]
        public InArgument<string> LearningFilePath { get; set; }

        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.InputOutput))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.LearningDataDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.LearningDataDescription))]
        public InOutArgument<string> LearningData { get; set; }

        public IntelligentKeywordClassifierTrainer()
        {
            // Validation fails unless the activity sits inside a TrainClassifiersScope, and the
            // error text is formatted with that scope's display name.
            Constraints.Add(ParentConstraint.CheckThatParentsAreOfType<IntelligentKeywordClassifierTrainer>(new[] {typeof(TrainClassifiersScope)},
                string.Format(CultureInfo.CurrentCulture, Activities.Properties.UiPath_IntelligentOCR_Activities.ValidateParentError,
                    Properties.UiPath_IntelligentOCR_Activities.TrainClassifiersScopeDisplayName)));
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Comparing the two null checks for equality catches both broken cases of the
            // exactly-one rule. With neither expression set the test is true == true, and with
            // both set it is false == false, so either way a design-time error is added.
            if (LearningFilePath?.Expression == null == (LearningData?.Expression == null))
                metadata.AddValidationError(string.Format(Activities.Properties.UiPath_IntelligentOCR_Activities.OneAndOnlyOneFieldMustBeFilledIn, Activities.Properties.UiPath_IntelligentOCR_Activities.LearningFilePathDisplayName, Activities.Properties.UiPath_IntelligentOCR_Activities.LearningDataDisplayName));
        }

        protected override internal async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // LearningData takes priority. The file path is read and checked only when
            // LearningData is null, so the tuple never carries both.
            var (learningData, learningPath) = GetLearningDataAndLearningPath(context);
            var data = GetHumanValidatedData(context);

            IKeywordVectorProvider storageProvider = learningData != null ?
                (IKeywordVectorProvider)new StringKeywordVectorProvider(learningData) :
                new FileKeywordVectorProvider(learningPath);

            // The manager is disposed when the block ends, after the awaited update has produced
            // its string. The returned delegate keeps only that string, not the manager.
            using (var keywordsLearningMananger = new KeywordVectorLearningManager(storageProvider))
            {
                var dom = GetDom(context);

                // Each human-validated result is mapped to the TorvaVio results model and
                // collected into an immutable array. The update combines these with the mapped
                // document and returns the new learning data as a string.
                var learningDataString = await keywordsLearningMananger.UpdateLearningInformation(data.Select(x => SmartResultsMapper.Map(x)).ToImmutableArray(), dom);

                learningData = learningDataString;
                // The output is written inside the returned delegate, which receives its own
                // completion context rather than the one used to read the inputs.
                return endContext => LearningData.Set(endContext, learningData);
            }
        }

        private TokenizedDocument GetDom(ActivityContext context)
        {
            // A missing DOM and a DOM whose mapping returns null fail with different
            // ArgumentExceptions. The second one names DocumentObjectModel in its message.
            var dom = DocumentObjectModel.Get(context) ?? throw new ArgumentException(Properties.UiPath_IntelligentOCR_Activities.MissingDomException);
            var smartDom = SmartDocumentMapper.Map(dom);
            if (smartDom == null)
                throw new ArgumentException(String.Format(Activities.Properties.UiPath_IntelligentOCR_Activities.ValidationStationInvalidDataException, nameof(DocumentObjectModel)));

            return smartDom;
        }

        private string GetLearningPath(ActivityContext context)
        {
            var path = LearningFilePath.Get(context);

            // File.Exists returns false for a null or empty path, so an unset LearningFilePath
            // also ends here as an ArgumentException, with the path blank in the message.
            if (!File.Exists(path))
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Activities.Properties.UiPath_IntelligentOCR_Activities.InvalidPathException, path));

            return path;
        }

        private (string learningData, string learningPath) GetLearningDataAndLearningPath(AsyncCodeActivityContext context)
        {
            var learningData = LearningData.Get(context);
            string learningPath = null;
            if (learningData == null)
            {
                learningPath = GetLearningPath(context);
            }
            if (learningData == null && learningPath == null || learningData != null && learningPath != null)
                throw new ArgumentNullException(String.Format(Activities.Properties.UiPath_IntelligentOCR_Activities.OneAndOnlyOneFieldMustBeFilledIn, Properties.UiPath_IntelligentOCR_Activities.LearningFilePathDisplayName, Properties.UiPath_IntelligentOCR_Activities.LearningDataDisplayName));
            return (learningData, learningPath);
        }
        
        private DocumentProcessing.Contracts.Results.ExtractionResult[] GetHumanValidatedData(ActivityContext context)
        {
            // A null HumanValidatedData is rejected before any provider or manager is created.
            return HumanValidatedData.Get(context) ?? throw new ArgumentException(Properties.UiPath_IntelligentOCR_Activities.MissingHumanValidatedData);
        }
    }
}
