namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// The sources name none of its fields; they are kept in <see cref="AdditionalProperties"/>.
    /// </summary>
    public partial class QueueItemDto
    {
        public QueueItemDto()
        {
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// The fields of this model that the sources do not name, kept as the service sends them
        /// and written back the same way.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, object> AdditionalProperties { get; set; }
    }
}
