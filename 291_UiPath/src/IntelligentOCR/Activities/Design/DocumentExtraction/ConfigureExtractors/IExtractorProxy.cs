using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.DataExtraction;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors
{
    /// <summary>
    /// An extractor activity of the data extraction scope as the configuration window sees it: its id, name and the
    /// document types and fields it can extract.
    /// </summary>
    internal interface IExtractorProxy
    {
        string Id { get; }

        string Name { get; }

        /// <summary>Whether the extractor reports its capabilities (else every field is offered).</summary>
        bool ProvidesCapabilities { get; }

        Task<ExtractorDocumentTypeCapabilities[]> GetCapabilitiesAsync();
    }
}
