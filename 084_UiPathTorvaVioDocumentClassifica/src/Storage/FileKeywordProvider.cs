/*
 * Stores keyword classification information as JSON in a single file. KeywordProvider calls the
 * two overrides: it normalizes keywords before saving and rebuilds entries after reading. The file
 * is rewritten in full on each save and read in full on each get.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordLearning;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.DocumentClassification.Storage
{
    internal class FileKeywordProvider : KeywordProvider
    {
        private readonly string _keywordsFilePath;

        public FileKeywordProvider(string keywordsFilePath)
        {
            Check.NotEmpty(keywordsFilePath, nameof(keywordsFilePath));
            _keywordsFilePath = keywordsFilePath;
        }

        protected override async Task<string> SaveClassificationInformation(ImmutableArray<ClassificationInformation> classificationInformation)
        {
            // FileMode.Create truncates any existing file, so each save replaces all earlier
            // content. FileShare.ReadWrite lets other handles open the file while it is being
            // written.
            using (var stream = new FileStream(_keywordsFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            using (var writer = new StreamWriter(stream))
            {
                var trainingConfiguration = JsonConvert.SerializeObject(classificationInformation);
                await writer.WriteLineAsync(trainingConfiguration).ConfigureAwait(false);
                // The returned text is the JSON without the line terminator that WriteLineAsync
                // appended to the file.
                return trainingConfiguration;
            }
        }

        protected override async Task<ImmutableArray<ClassificationInformation>> GetClassificationInformation()
        {
            return await ReadClassificationInformationFromDisk().ConfigureAwait(false);
        }

        private async Task<ImmutableArray<ClassificationInformation>> ReadClassificationInformationFromDisk()
        {
            // OpenOrCreate creates an empty file when none exists instead of throwing. Reading it
            // then gives empty text.
            using (var stream = new FileStream(_keywordsFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                var s = await reader.ReadToEndAsync().ConfigureAwait(false);
                // Newtonsoft returns null for empty text, so a new or empty file yields an empty
                // array on the next line instead of an error.
                var json = JsonConvert.DeserializeObject<IList<ClassificationInformation>>(s);
                return json is null ? ImmutableArray<ClassificationInformation>.Empty : json.ToImmutableArray();
            }
        }
    }
}
