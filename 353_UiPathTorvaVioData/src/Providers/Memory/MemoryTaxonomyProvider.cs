using System;
using System.Threading.Tasks;

using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.Data.Taxonomy;

namespace UiPath.TorvaVio.Data.Providers.Memory
{
    // A simple taxonomy provider that gets all its data from memory. This is useful mainly for unit-testing.
    //
    internal class MemoryTaxonomyProvider : ITaxonomyProvider
    {
        private readonly DocumentTaxonomy _taxonomy;

        /// <summary>
        /// The taxonomy is returned as given on every call; null is not rejected.
        /// </summary>
        public MemoryTaxonomyProvider(DocumentTaxonomy taxonomy)
        {
            _taxonomy = taxonomy;
        }

        public Task<DocumentTaxonomy> GetDocumentTaxonomy(OperationContext context)
        {
            return Task.FromResult(_taxonomy);
        }
    }
}
