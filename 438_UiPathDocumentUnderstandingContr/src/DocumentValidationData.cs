/*
 * Holds a document's validation inputs on top of the shared document fields. These are the
 * automatic and validated extraction result paths, extractor payload, additional data and
 * customization paths, a page-range flag and the original file name. Serialize and Deserialize
 * convert it through SerializationUtils.
 */
using UiPath.TorvaVio.Utils;

namespace UiPath.DocumentUnderstanding.Contracts
{
    public class DocumentValidationData : DocumentData
    {
        public string AutomaticExtractionResultsPath { get; set; }

        public string ValidatedExtractionResultsPath { get; set; }

        public string ExtractorPayloadsPath { get; set; }

        public bool ShowOnlyRelevantPageRange { get; set; }

        public string AdditionalDataPath { get; set; }

        public string OriginalDocumentFileName { get; set; }

        public string CustomizationInfoPath { get; set; }

        public string Serialize()
        {
            return SerializationUtils.SerializeToString(this);
        }

        public static DocumentValidationData Deserialize(string jsonString)
        {
            return SerializationUtils.DeserializeFromString<DocumentValidationData>(jsonString);
        }
    }
}
