/*
 * Holds a document's classification result paths on top of the shared document fields. Serialize
 * and Deserialize turn the whole object into a string and back through SerializationUtils.
 */
using UiPath.TorvaVio.Utils;

namespace UiPath.DocumentUnderstanding.Contracts
{
    public class DocumentClassificationData : DocumentData
    {
        public string AutomaticClassificationResultsPath { get; set; }

        public string ValidatedClassificationResultsPath { get; set; }

        public string Serialize()
        {
            return SerializationUtils.SerializeToString(this);
        }

        /// <summary>
        /// Pairs with Serialize and returns whatever SerializationUtils builds from the given
        /// string.
        /// </summary>
        public static DocumentClassificationData Deserialize(string jsonString)
        {
            return SerializationUtils.DeserializeFromString<DocumentClassificationData>(jsonString);
        }
    }
}
