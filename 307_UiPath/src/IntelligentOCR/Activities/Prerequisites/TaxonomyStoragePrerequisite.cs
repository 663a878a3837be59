/*
 * Prerequisite that asks the injected file taxonomy provider to create a taxonomy if none exists
 * yet.
 */
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;

namespace UiPath.IntelligentOCR.Activities.Prerequisites
{
    internal class TaxonomyStoragePrerequisite : IPrerequisite
    {
        private readonly IFileTaxonomyProvider _fileTaxonomyProvider;

        public TaxonomyStoragePrerequisite(IFileTaxonomyProvider fileTaxonomyProvider)
        {
            _fileTaxonomyProvider = fileTaxonomyProvider;
        }

        public void Initialize()
        {
            // The created or existing taxonomy is discarded; only the side effect is wanted.
            _fileTaxonomyProvider.CreateTaxonomyIfNotExists(out DocumentTaxonomy _);
        }
    }
}
