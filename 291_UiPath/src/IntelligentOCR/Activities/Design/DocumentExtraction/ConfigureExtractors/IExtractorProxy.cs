using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.DataExtraction;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors
{
    /// <summary>
    /// An extractor as the extraction configuration window sees it: its persistence Id, its display
    /// name and the fields it can extract per document type.
    /// </summary>
    internal interface IExtractorProxy
    {
        string Id { get; }

        string Name { get; }

        bool ProvidesCapabilities { get; }

        Task<ExtractorDocumentTypeCapabilities[]> GetCapabilitiesAsync();
    }
}
