/*
 * Pairs a document type id with its learned keywords. Newtonsoft.Json builds instances through the
 * marked constructor. Equality and hashing use only the id, compared ignoring case.
 */
using System;
using System.Collections.Immutable;
using Newtonsoft.Json;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.DocumentClassification.Learning.KeywordLearning
{
    internal class ClassificationInformation
    {
        public string DocumentTypeId { get; }
        public ImmutableArray<Keyword> Keywords { get; }

        [JsonConstructor]
        public ClassificationInformation(string documentTypeId, ImmutableArray<Keyword> keywords)
        {
            Check.NotNull(documentTypeId, nameof(documentTypeId));
            DocumentTypeId = documentTypeId;
            Keywords = keywords;
        }

        public override bool Equals(object obj)
        {
            return obj is ClassificationInformation classificationInfo &&
                   string.Equals(classificationInfo.DocumentTypeId, DocumentTypeId, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return DocumentTypeId.ToLowerInvariant().GetHashCode();
        }

        public bool IsEmpty()
        {
            // Both conditions must hold: keywords with an empty id, or an id with no keywords, do
            // not count as empty.
            return Keywords.IsEmpty && string.IsNullOrEmpty(DocumentTypeId);
        }
    }
}
