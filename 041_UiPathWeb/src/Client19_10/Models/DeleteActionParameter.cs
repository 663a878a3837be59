/*
 * Names one item to delete by its numeric key, with an optional force flag, sent as "key" and
 * "forceDelete".
 */
using Microsoft.Rest;
using Newtonsoft.Json;
namespace UiPath.Web.Client19_10.Models
{
    public class DeleteActionParameter
    {
        public DeleteActionParameter()
        {
        }
        public DeleteActionParameter(long key, bool? forceDelete = default(bool?))
        {
            Key = key;
            ForceDelete = forceDelete;
        }

        [JsonProperty(PropertyName = "key")]
        public long Key { get; set; }

        /// <summary>
        /// The flag is nullable, so leaving it out keeps it null rather than false.
        /// </summary>
        [JsonProperty(PropertyName = "forceDelete")]
        public bool? ForceDelete { get; set; }

        public virtual void Validate()
        {
        }
    }
}
