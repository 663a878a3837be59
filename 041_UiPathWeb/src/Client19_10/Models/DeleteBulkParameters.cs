/*
 * Carries the versioned queue items of a bulk delete request under the JSON field "queueItems".
 */
using Microsoft.Rest;
using Newtonsoft.Json;
using System.Collections.Generic;
namespace UiPath.Web.Client19_10.Models
{
    public class DeleteBulkParameters
    {
        public DeleteBulkParameters()
        {
        }
        /// <summary>
        /// The list is optional and stays null when omitted, and the constructor stores the
        /// caller's list itself.
        /// </summary>
        public DeleteBulkParameters(System.Collections.Generic.IList<LongVersionedEntity> queueItems = default(System.Collections.Generic.IList<LongVersionedEntity>))
        {
            this.QueueItems = queueItems;
        }

        [JsonProperty(PropertyName = "queueItems")]
        public System.Collections.Generic.IList<LongVersionedEntity> QueueItems { get; set; }
    }
}
