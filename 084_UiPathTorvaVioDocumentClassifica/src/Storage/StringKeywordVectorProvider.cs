/*
 * An in-memory vector store. The JSON string passed at construction is parsed once into a cache.
 * Saves replace the cache and return the serialized JSON. Gets return the cached array without
 * parsing again, so nothing is re-read from text after construction.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning;

namespace UiPath.TorvaVio.DocumentClassification.Storage
{
    internal class StringKeywordVectorProvider : IKeywordVectorProvider
    {
        private ImmutableArray<AggregateDocumentKeywordVector> _cache;
        public StringKeywordVectorProvider( string classificationInfoString = "")
        {
            // Malformed JSON makes deserialization fail here, in the constructor.
            _cache = ReadKeywordVectors(classificationInfoString);
        }

        public Task<string> SaveKeywordVectors(ImmutableArray<AggregateDocumentKeywordVector> keywordVectors)
        {
            // The array is stored exactly as given, so a default array saved here is returned as
            // is by GetKeywordVectors.
            _cache = keywordVectors;
            return Task.FromResult(JsonConvert.SerializeObject(keywordVectors));
        }

        public Task<ImmutableArray<AggregateDocumentKeywordVector>> GetKeywordVectors()
        {
            return Task.FromResult(_cache);
        }
        
        private static ImmutableArray<AggregateDocumentKeywordVector> ReadKeywordVectors(string classificationInfoString)
        {
            // A null or empty string gives an empty cache instead of a deserialization attempt.
            if (!string.IsNullOrEmpty(classificationInfoString))
            {
                return JsonConvert.DeserializeObject<ImmutableArray<AggregateDocumentKeywordVector>>(classificationInfoString);
            }

            return ImmutableArray<AggregateDocumentKeywordVector>.Empty;
        }
    }
}
