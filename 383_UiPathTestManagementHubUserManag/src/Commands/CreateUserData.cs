/*
 * Command that carries a user's Guid, language and free-form JSON settings.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.Commands
{
    public class CreateUserData : CommandBase
    {
        [JsonProperty]
        public Guid Id { get; set; }

        [JsonProperty]
        public string Language { get; set; }

        [JsonProperty]
        public JObject Settings { get; set; }

        /// <summary>
        /// Renders the whole command, settings included, as one JSON string.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
