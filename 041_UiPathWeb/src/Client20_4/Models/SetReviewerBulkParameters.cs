using System.Collections.Generic;
using System.Net.Http;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Web.Client20_4.Models
{
    /// <summary>
    /// Request body assigning one user as reviewer of a list of queue items.
    /// </summary>
    public class SetReviewerBulkParameters
    {
        /// <summary>
        /// Initializes a new instance of the SetReviewerBulkParameters class.
        /// </summary>
        public SetReviewerBulkParameters()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SetReviewerBulkParameters class.
        /// </summary>
        public SetReviewerBulkParameters(long userId, IList<LongVersionedEntity> queueItems = default(IList<LongVersionedEntity>))
        {
            UserId = userId;
            QueueItems = queueItems;
        }

        [JsonProperty(PropertyName = "userId")]
        public long UserId { get; set; }

        /// <summary>
        /// Validate checks nothing, so QueueItems may be null or empty. UserId, being a long, is 0
        /// when left unset.
        /// </summary>
        [JsonProperty(PropertyName = "queueItems")]
        public IList<LongVersionedEntity> QueueItems { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="Rest.ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
        }
    }
}
