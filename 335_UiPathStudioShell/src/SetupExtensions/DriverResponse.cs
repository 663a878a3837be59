/*
 * JSON models read with Newtonsoft. A response holds a list of messages, and each message carries
 * buttons, id, text and icon strings mapped from lowercase keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.Studio.Shell.SetupExtensions
{
    internal struct DriverMessage
    {
        [JsonProperty(PropertyName = "buttons")]
        public string Buttons { get; set; }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        [JsonProperty(PropertyName = "icon")]
        public string Icon { get; set; }
    }

    internal class DriverResponse
    {
#pragma warning disable IDE1006 // Naming Styles
        [JsonProperty(PropertyName = "messages")]
        public IList<DriverMessage> Messages { get; set; }
    }
}
