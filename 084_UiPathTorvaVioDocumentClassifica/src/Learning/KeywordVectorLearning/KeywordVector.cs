/*
 * The root keyword vector: an id, a document count and a list of scored terms. Identity depends
 * only on the id, compared without regard to case. The scores and the count play no part, so two
 * vectors with the same id but different terms are equal and collide in hash-based sets and
 * dictionaries.
 */
using System;
using System.Collections.Immutable;
using Newtonsoft.Json;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning
{
    internal class KeywordVector : IEquatable<KeywordVector>
    {
        public readonly string VectorId;
        public readonly int DocumentCount; 
        public readonly ImmutableArray<TermWithScore> TermsWithScores;

        public KeywordVector(string vectorId, int documentCount, ImmutableArray<TermWithScore> termsWithScores)
        {
            Check.NotNull(vectorId, nameof(vectorId));
            Check.Positive(documentCount, $"{nameof(documentCount)} cannot be negative");
            
            VectorId = vectorId;
            DocumentCount = documentCount;
            // A default array becomes empty, so TermsWithScores can always be enumerated.
            TermsWithScores = !termsWithScores.IsDefault ? termsWithScores : ImmutableArray<TermWithScore>.Empty;
        }

        public bool Equals(KeywordVector other)
        {
            // Ordinal case-insensitive comparison, so "Invoice" and "INVOICE" are the same vector.
            return other != null && string.Equals(other.VectorId, VectorId, StringComparison.OrdinalIgnoreCase);
        }
        
        public override bool Equals(object obj)
        {
            return Equals(obj as KeywordVector);
        }

        public override int GetHashCode()
        {
            // The id is lowercased before hashing so that ids Equals treats as equal, such as
            // "Invoice" and "INVOICE", hash alike.
            return VectorId.ToLowerInvariant().GetHashCode();
        }

        /// <summary>
        /// True only when there are no terms and the id is also null or empty. A vector with a real
        /// id but no terms is not empty.
        /// </summary>
        public bool IsEmpty()
        {
            return TermsWithScores.IsEmpty && string.IsNullOrEmpty(VectorId);
        }
    }
}
