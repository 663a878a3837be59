using System.Activities;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;

namespace UiPath.DocumentProcessing.Contracts.DataExtraction
{
    /// <summary>
    /// Tells which document types and fields an extractor can extract; ProvidesCapabilities says
    /// whether it advertises any, so the designer asks GetCapabilities only then.
    /// </summary>
    public interface ICapabilitiesProvider
    {
        bool ProvidesCapabilities();

        Task<ExtractorDocumentTypeCapabilities[]> GetCapabilities();
    }

    /// <summary>
    /// An extractor that a data extraction scope runs: the scope binds these arguments to its own
    /// delegate arguments and reads the result back.
    /// </summary>
    public interface IExtractorActivity : IPersistedActivity, ICapabilitiesProvider
    {
        string DisplayName { get; set; }
        InArgument<ExtractorDocumentType> ExtractorDocumentType { get; set; }
        InArgument<ResultsDocumentBounds> DocumentBounds { get; set; }
        InArgument<string> DocumentText { get; set; }
        InArgument<Document> DocumentObjectModel { get; set; }
        InArgument<string> DocumentPath { get; set; }
        OutArgument<ExtractorResult> ExtractorResult { get; set; }
    }

    /// <summary>
    /// Base class of the extractors: the arguments that the scope binds, and the capabilities that
    /// the designer asks for (none unless the extractor says otherwise).
    /// </summary>
    public abstract class ExtractorAsyncCodeActivity : AsyncCodeActivity, IExtractorActivity
    {
        public string PersistenceId { get; set; }

        public InArgument<ExtractorDocumentType> ExtractorDocumentType { get; set; }
        public InArgument<ResultsDocumentBounds> DocumentBounds { get; set; }
        public InArgument<string> DocumentText { get; set; }
        public InArgument<Document> DocumentObjectModel { get; set; }
        public InArgument<string> DocumentPath { get; set; }
        public OutArgument<ExtractorResult> ExtractorResult { get; set; }

        public virtual bool ProvidesCapabilities() => false;

        public virtual Task<ExtractorDocumentTypeCapabilities[]> GetCapabilities()
        {
            return Task.FromResult(new ExtractorDocumentTypeCapabilities[0]);
        }
    }

    /// <summary>
    /// The same extractor contract for an extractor that runs synchronously.
    /// </summary>
    public abstract class ExtractorCodeActivity : CodeActivity, IExtractorActivity
    {
        public string PersistenceId { get; set; }

        public InArgument<ExtractorDocumentType> ExtractorDocumentType { get; set; }
        public InArgument<ResultsDocumentBounds> DocumentBounds { get; set; }
        public InArgument<string> DocumentText { get; set; }
        public InArgument<Document> DocumentObjectModel { get; set; }
        public InArgument<string> DocumentPath { get; set; }
        public OutArgument<ExtractorResult> ExtractorResult { get; set; }

        public virtual bool ProvidesCapabilities() => false;

        public virtual Task<ExtractorDocumentTypeCapabilities[]> GetCapabilities()
        {
            return Task.FromResult(new ExtractorDocumentTypeCapabilities[0]);
        }
    }

    /// <summary>
    /// The same extractor contract for an extractor that schedules work of its own.
    /// </summary>
    public abstract class ExtractorNativeActivity : NativeActivity, IExtractorActivity
    {
        public string PersistenceId { get; set; }

        public InArgument<ExtractorDocumentType> ExtractorDocumentType { get; set; }
        public InArgument<ResultsDocumentBounds> DocumentBounds { get; set; }
        public InArgument<string> DocumentText { get; set; }
        public InArgument<Document> DocumentObjectModel { get; set; }
        public InArgument<string> DocumentPath { get; set; }
        public OutArgument<ExtractorResult> ExtractorResult { get; set; }

        public virtual bool ProvidesCapabilities() => false;

        public virtual Task<ExtractorDocumentTypeCapabilities[]> GetCapabilities()
        {
            return Task.FromResult(new ExtractorDocumentTypeCapabilities[0]);
        }
    }
}
