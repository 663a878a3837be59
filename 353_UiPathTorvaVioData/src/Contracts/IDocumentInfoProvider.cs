/*
 * Declares asynchronous lookups of a document's formatted data, text, taxonomy and DOM, each keyed
 * by an OperationContext.
 */
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.TorvaVio.Data.Contracts
{
    internal interface IDocumentInfoProvider
    {
        Task<string> GetFormattedData(OperationContext context);

        Task<string> GetText(OperationContext context);

        Task<DocumentTaxonomy> GetTaxonomy(OperationContext context);

        Task<Document> GetDom(OperationContext context);
    }
}
