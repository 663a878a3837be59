using System.Activities;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.DocumentProcessing.Contracts.Classification
{
    /// <summary>
    /// Tells which document types a classifier can recognize; ProvidesCapabilities says whether it
    /// advertises any.
    /// </summary>
    public interface IClassifierCapabilitiesProvider
    {
        bool ProvidesCapabilities();

        Task<ClassifierDocumentTypeCapability[]> GetCapabilities();
    }

    /// <summary>
    /// A classifier that a classification scope runs: the scope binds these arguments to its own
    /// delegate arguments and reads the result back.
    /// </summary>
    public interface IClassifierActivity : IPersistedActivity
    {
        InArgument<string> DocumentText { get; set; }
        InArgument<Document> DocumentObjectModel { get; set; }
        InArgument<string> DocumentPath { get; set; }
        InArgument<ClassifierDocumentType[]> DocumentTypes { get; set; }
        OutArgument<ClassifierResult> ClassifierResult { get; set; }
    }

    /// <summary>
    /// Base class of the classifiers, with the arguments that the scope binds.
    /// </summary>
    public abstract class ClassifierAsyncCodeActivity : AsyncCodeActivity, IClassifierActivity
    {
        public string PersistenceId { get; set; }

        public InArgument<string> DocumentText { get; set; }
        public InArgument<Document> DocumentObjectModel { get; set; }
        public InArgument<string> DocumentPath { get; set; }
        public InArgument<ClassifierDocumentType[]> DocumentTypes { get; set; }
        public OutArgument<ClassifierResult> ClassifierResult { get; set; }
    }

    /// <summary>
    /// The same classifier contract for a classifier that runs synchronously.
    /// </summary>
    public abstract class ClassifierCodeActivity : CodeActivity, IClassifierActivity
    {
        public string PersistenceId { get; set; }

        public InArgument<string> DocumentText { get; set; }
        public InArgument<Document> DocumentObjectModel { get; set; }
        public InArgument<string> DocumentPath { get; set; }
        public InArgument<ClassifierDocumentType[]> DocumentTypes { get; set; }
        public OutArgument<ClassifierResult> ClassifierResult { get; set; }
    }

    /// <summary>
    /// The same classifier contract for a classifier that schedules work of its own.
    /// </summary>
    public abstract class ClassifierNativeActivity : NativeActivity, IClassifierActivity
    {
        public string PersistenceId { get; set; }

        public InArgument<string> DocumentText { get; set; }
        public InArgument<Document> DocumentObjectModel { get; set; }
        public InArgument<string> DocumentPath { get; set; }
        public InArgument<ClassifierDocumentType[]> DocumentTypes { get; set; }
        public OutArgument<ClassifierResult> ClassifierResult { get; set; }
    }
}
