/*
 * Declares an asynchronous document taxonomy lookup for an OperationContext.
 */
using System.Threading.Tasks;
using UiPath.TorvaVio.Data.Taxonomy;

namespace UiPath.TorvaVio.Data.Contracts
{
    internal interface ITaxonomyProvider
    {
        Task<DocumentTaxonomy> GetDocumentTaxonomy(OperationContext context);
    }
}
