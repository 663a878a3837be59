/*
 * JSON body for a document upload: the file content as a Base64 string and its extension without
 * the leading dot.
 */
using Newtonsoft.Json;

namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    internal class DUOriginalDocumentRequest
    {
        [JsonProperty("original_document")]
        public string OriginalDocument { get; internal set; }

        [JsonProperty("original_document_extension")]
        public string OriginalDocumentExtension { get; internal set; }
    }
}
