/*
 * Command whose properties Newtonsoft.Json reads and writes under the fixed names in the
 * JsonProperty attributes. Renaming a C# property therefore leaves the JSON unchanged, while
 * editing an attribute changes the wire format.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Attachment.Abstractions.Commands
{
    public class CreateTaskCaptureConfigurationString : CommandBase
    {
        /// <summary>
        /// The key is all lowercase "objectid", unlike the camel-case "objectId" used by
        /// AttachmentDto and the events.
        /// </summary>
        [JsonProperty("objectid")]
        public Guid ObjectId { get; set; }

        [JsonProperty("mode")]
        public string Mode { get; set; }

        [JsonProperty("testCaseName")]
        public string TestCaseName { get; set; }

        [JsonProperty("testCaseDescription")]
        public string TestCaseDescription { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }
    }
}
