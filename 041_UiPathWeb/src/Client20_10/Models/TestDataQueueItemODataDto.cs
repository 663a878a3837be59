/*
 * Represents one test data queue item: the id of its queue, its content as a JSON string, whether
 * it has been consumed, and its own id. All members are nullable and no validation is defined.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

        public partial class TestDataQueueItemODataDto
        {
            /// <summary>
            /// Initializes a new instance of the TestDataQueueItemODataDto
            /// class.
            /// </summary>
            public TestDataQueueItemODataDto()
            {
            }

            /// <summary>
            /// Initializes a new instance of the TestDataQueueItemODataDto
            /// class.
            /// </summary>
            public TestDataQueueItemODataDto(long? testDataQueueId = default(long?), string contentJson = default(string), bool? isConsumed = default(bool?), long? id = default(long?))
            {
                TestDataQueueId = testDataQueueId;
                ContentJson = contentJson;
                IsConsumed = isConsumed;
                Id = id;
            }

            [JsonProperty(PropertyName = "TestDataQueueId")]
            public long? TestDataQueueId { get; set; }

            /// <summary>
            /// The content is kept as raw text. Nothing here parses it or checks that it is
            /// well-formed JSON.
            /// </summary>
            [JsonProperty(PropertyName = "ContentJson")]
            public string ContentJson { get; set; }

            [JsonProperty(PropertyName = "IsConsumed")]
            public bool? IsConsumed { get; set; }

            [JsonProperty(PropertyName = "Id")]
            public long? Id { get; set; }

        }
}
