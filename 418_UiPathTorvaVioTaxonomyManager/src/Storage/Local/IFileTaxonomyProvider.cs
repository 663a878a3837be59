/*
 * Declares file-backed taxonomy storage. It saves either taxonomy model, loads one asynchronously,
 * returns a cached copy synchronously or asynchronously, and creates a taxonomy when none exists.
 */
using UiPath.TorvaVio.Data.Taxonomy;
using System.Threading.Tasks;
using System.Threading;

namespace UiPath.TorvaVio.TaxonomyManager.Storage.Local
{
    interface IFileTaxonomyProvider
    {
        void SaveTaxonomy(DocumentTaxonomy taxonomy);
        void SaveTaxonomy(DocumentProcessing.Contracts.Taxonomy.DocumentTaxonomy taxonomy);

        Task<DocumentTaxonomy> LoadDocumentTaxonomyAsync(CancellationToken token);
        Task<DocumentTaxonomy> GetCachedTaxonomyAsync(CancellationToken token);
        DocumentTaxonomy GetCachedTaxonomy();

        bool CreateTaxonomyIfNotExists(out DocumentTaxonomy taxonomy);
    }
}
