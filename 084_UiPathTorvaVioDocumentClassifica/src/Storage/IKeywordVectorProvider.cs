/*
 * Storage for aggregate document keyword vectors: load all stored vectors, or save a batch and get
 * a string back.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning;

namespace UiPath.TorvaVio.DocumentClassification.Storage
{
    internal interface IKeywordVectorProvider
    {
        Task<ImmutableArray<AggregateDocumentKeywordVector>> GetKeywordVectors();

        Task<string> SaveKeywordVectors(ImmutableArray<AggregateDocumentKeywordVector> keywordVectors);
    }
}
