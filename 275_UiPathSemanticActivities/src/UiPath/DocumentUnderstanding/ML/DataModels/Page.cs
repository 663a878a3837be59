/*
 * A page's rotation, the only JSON member read for a page.
 */
using Newtonsoft.Json;

namespace UiPath.DocumentUnderstanding.ML.DataModels
{
    [JsonObject(MemberSerialization.OptIn)]
    internal class Page
    {
        [JsonProperty("page_rotation")]
        public int PageRotation { get; set; }
    }
}
