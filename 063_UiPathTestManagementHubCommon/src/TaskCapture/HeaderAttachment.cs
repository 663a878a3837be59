/*
 * JSON shape for header attachment metadata: object type, ids, author, title, description, mode
 * and location. Each field is bound with Newtonsoft attributes set to Required.Default, so any key
 * may be absent or null when deserializing.
 */
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.Common.TaskCapture;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

    public class HeaderAttachment
    {
        /// <summary>
        /// The enum goes over the wire as its member name through StringEnumConverter, and an
        /// unknown name fails deserialization.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("objecttype", Required = Newtonsoft.Json.Required.Default)]
        [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
        public ObjectType ObjectType { get; set; }

        [Newtonsoft.Json.JsonProperty("userid", Required = Newtonsoft.Json.Required.Default)]
        public string UserId { get; set; }

        /// <summary>
        /// The ids are plain strings here, unlike the Guid fields of ExtraInfo, so their format is
        /// not checked when they are read.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("objectid", Required = Newtonsoft.Json.Required.Default)]
        public string ObjectId { get; set; }

        [Newtonsoft.Json.JsonProperty("correlationid", Required = Newtonsoft.Json.Required.Default)]
        public string CorrelationId { get; set; }

        [Newtonsoft.Json.JsonProperty("author", Required = Newtonsoft.Json.Required.Default)]
        public string Author { get; set; }

        [Newtonsoft.Json.JsonProperty("title", Required = Newtonsoft.Json.Required.Default)]
        public string Title { get; set; }

        [Newtonsoft.Json.JsonProperty("description", Required = Newtonsoft.Json.Required.Default)]
        public string Description { get; set; }

        [Newtonsoft.Json.JsonProperty("mode", Required = Newtonsoft.Json.Required.Default)]
        public string Mode { get; set; }

        [Newtonsoft.Json.JsonProperty("location", Required = Newtonsoft.Json.Required.Default)]
        public string Location { get; set; }
    }
