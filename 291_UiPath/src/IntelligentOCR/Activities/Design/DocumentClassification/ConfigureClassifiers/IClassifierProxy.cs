using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Classification;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ConfigureClassifiers
{
    /// <summary>
    /// A classifier activity of the classify scope as the configuration window sees it: its id, name and the document
    /// types it can classify.
    /// </summary>
    internal interface IClassifierProxy
    {
        string Id { get; }

        string Name { get; }

        /// <summary>Whether the classifier reports its capabilities (else every document type is offered).</summary>
        bool ProvidesCapabilities { get; }

        Task<ClassifierDocumentTypeCapability[]> GetCapabilitiesAsync();
    }
}
