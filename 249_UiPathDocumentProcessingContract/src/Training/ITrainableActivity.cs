using System.Activities;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;

namespace UiPath.DocumentProcessing.Contracts.Training
{
    /// <summary>
    /// An activity that learns from human-validated extraction results: the training scope binds
    /// these arguments to its own delegate arguments.
    /// </summary>
    public interface ITrainableActivity : IPersistedActivity
    {
        InArgument<string> DocumentText { get; set; }
        InArgument<Document> DocumentObjectModel { get; set; }
        InArgument<string> DocumentPath { get; set; }
        InArgument<ExtractionResult[]> HumanValidatedData { get; set; }
    }

    public interface ITrainableExtractorActivity : ITrainableActivity
    {
    }

    public interface ITrainableClassifierActivity : ITrainableActivity
    {
    }

    /// <summary>
    /// Base class of the extractor trainers, with the arguments that the training scope binds.
    /// </summary>
    public abstract class TrainableExtractorAsyncCodeActivity : AsyncCodeActivity, ITrainableExtractorActivity
    {
        public string PersistenceId { get; set; }

        public InArgument<string> DocumentText { get; set; }
        public InArgument<Document> DocumentObjectModel { get; set; }
        public InArgument<string> DocumentPath { get; set; }
        public InArgument<ExtractionResult[]> HumanValidatedData { get; set; }
    }

    /// <summary>
    /// Base class of the classifier trainers, with the arguments that the training scope binds.
    /// </summary>
    public abstract class TrainableClassifierAsyncCodeActivity : AsyncCodeActivity, ITrainableClassifierActivity
    {
        public string PersistenceId { get; set; }

        public InArgument<string> DocumentText { get; set; }
        public InArgument<Document> DocumentObjectModel { get; set; }
        public InArgument<string> DocumentPath { get; set; }
        public InArgument<ExtractionResult[]> HumanValidatedData { get; set; }
    }

    /// <summary>
    /// Base class of the extractor trainers that runs synchronously.
    /// </summary>
    public abstract class TrainableExtractorCodeActivity : CodeActivity, ITrainableExtractorActivity
    {
        public string PersistenceId { get; set; }

        public InArgument<string> DocumentText { get; set; }
        public InArgument<Document> DocumentObjectModel { get; set; }
        public InArgument<string> DocumentPath { get; set; }
        public InArgument<ExtractionResult[]> HumanValidatedData { get; set; }
    }

    /// <summary>
    /// Base class of the extractor trainers that schedules work of its own.
    /// </summary>
    public abstract class TrainableExtractorNativeActivity : NativeActivity, ITrainableExtractorActivity
    {
        public string PersistenceId { get; set; }

        public InArgument<string> DocumentText { get; set; }
        public InArgument<Document> DocumentObjectModel { get; set; }
        public InArgument<string> DocumentPath { get; set; }
        public InArgument<ExtractionResult[]> HumanValidatedData { get; set; }
    }

    /// <summary>
    /// Base class of the classifier trainers that runs synchronously.
    /// </summary>
    public abstract class TrainableClassifierCodeActivity : CodeActivity, ITrainableClassifierActivity
    {
        public string PersistenceId { get; set; }

        public InArgument<string> DocumentText { get; set; }
        public InArgument<Document> DocumentObjectModel { get; set; }
        public InArgument<string> DocumentPath { get; set; }
        public InArgument<ExtractionResult[]> HumanValidatedData { get; set; }
    }

    /// <summary>
    /// Base class of the classifier trainers that schedules work of its own.
    /// </summary>
    public abstract class TrainableClassifierNativeActivity : NativeActivity, ITrainableClassifierActivity
    {
        public string PersistenceId { get; set; }

        public InArgument<string> DocumentText { get; set; }
        public InArgument<Document> DocumentObjectModel { get; set; }
        public InArgument<string> DocumentPath { get; set; }
        public InArgument<ExtractionResult[]> HumanValidatedData { get; set; }
    }

}
