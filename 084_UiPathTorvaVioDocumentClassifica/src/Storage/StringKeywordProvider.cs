/*
 * An in-memory KeywordProvider whose storage is one JSON string, supplied at construction or
 * replaced by each save. A later get parses whatever string is current, so a save followed by a
 * get reads back the saved data. KeywordProvider still applies its keyword shaping around both
 * calls.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordLearning;


namespace UiPath.TorvaVio.DocumentClassification.Storage
{
    internal class StringKeywordProvider : KeywordProvider
    {
        private string _classificationInfoString;
        public StringKeywordProvider(string classificationInfoString = "")
        {
            _classificationInfoString = classificationInfoString;
        }

        protected override Task<string> SaveClassificationInformation(
            ImmutableArray<ClassificationInformation> classificationInformation)
        {
            // The field is overwritten, so only the latest save survives.
            _classificationInfoString = JsonConvert.SerializeObject(classificationInformation);
            return Task.FromResult(_classificationInfoString);
        }

        protected override Task<ImmutableArray<ClassificationInformation>> GetClassificationInformation()
        {
            // A null or empty string skips deserialization and counts as no stored information.
            if (!string.IsNullOrEmpty(_classificationInfoString))
            {
                return Task.FromResult(JsonConvert.DeserializeObject<ImmutableArray<ClassificationInformation>>(_classificationInfoString));
            }
            return Task.FromResult(ImmutableArray<ClassificationInformation>.Empty);
        }
    }
}
