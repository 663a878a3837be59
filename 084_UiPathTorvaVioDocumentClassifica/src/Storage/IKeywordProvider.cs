/*
 * Storage for learned keyword sets: read all of them, or save a set and get a string back.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordLearning;

namespace UiPath.TorvaVio.DocumentClassification.Storage
{
    internal interface IKeywordProvider
    {
        Task<ImmutableArray<ClassificationInformation>> GetKeywords();

        Task<string> SaveKeywords(ImmutableArray<ClassificationInformation> classificationInformation);
    }
}
