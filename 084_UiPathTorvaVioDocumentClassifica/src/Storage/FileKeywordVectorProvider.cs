/*
 * Persists aggregate keyword vectors as a JSON array in one file and reads them back. Unlike the
 * keyword providers, this class has no base class to normalize data. It serializes and
 * deserializes the vectors exactly as given.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.DocumentClassification.Storage
{
    internal class FileKeywordVectorProvider : IKeywordVectorProvider
    {
        private readonly string _keywordsFilePath;

        public FileKeywordVectorProvider(string keywordsFilePath)
        {
            Check.NotEmpty(keywordsFilePath, nameof(keywordsFilePath));
            _keywordsFilePath = keywordsFilePath;
        }

        public async Task<ImmutableArray<AggregateDocumentKeywordVector>> GetKeywordVectors()
        {
            // OpenOrCreate plus the null check below make a missing file behave like an empty
            // vector set.
            using (var stream = new FileStream(_keywordsFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                var s = await reader.ReadToEndAsync().ConfigureAwait(false);
                // Each element is rebuilt through AggregateDocumentKeywordVector's JSON
                // constructor, so restored vectors carry a null parent id.
                var json = JsonConvert.DeserializeObject<IList<AggregateDocumentKeywordVector>>(s);
                return json is null ? ImmutableArray<AggregateDocumentKeywordVector>.Empty : json.ToImmutableArray();
            }
        }

        public async Task<string> SaveKeywordVectors(ImmutableArray<AggregateDocumentKeywordVector> keywordVectors)
        {
            // Create truncates the file, so this overwrites every previously saved vector.
            using (var stream = new FileStream(_keywordsFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            using (var writer = new StreamWriter(stream))
            {
                // The JSON that is returned is the same text written to the file, minus the
                // trailing newline.
                var trainingConfiguration = JsonConvert.SerializeObject(keywordVectors);
                await writer.WriteLineAsync(trainingConfiguration).ConfigureAwait(false);
                return trainingConfiguration;
            }
        }
    }
}
