/*
 * Bundles a document taxonomy with its derived field names, grouped under each ValueType key.
 */
using System;
using System.Collections.Generic;

namespace UiPath.TorvaVio.ValidationStation.DTO.Taxonomy
{
    using UiPath.DocumentProcessing.Contracts.Taxonomy;

    internal class TaxonomyInfo
    {
        public Dictionary<ValueType, IEnumerable<string>> DerivedFields { get; set; }
        public DocumentTaxonomy Taxonomy { get; set; }
    }
}
