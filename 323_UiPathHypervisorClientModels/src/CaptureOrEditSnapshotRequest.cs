namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Used both to capture a new snapshot and to edit one; the name is the only required
    /// constructor argument.
    /// </summary>
    public class CaptureOrEditSnapshotRequest
    {
        /// <summary>
        /// Initializes a new instance of the CaptureOrEditSnapshotRequest class.
        /// </summary>
        public CaptureOrEditSnapshotRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the CaptureOrEditSnapshotRequest class.
        /// </summary>
        public CaptureOrEditSnapshotRequest(string name, string description = default(string), string implicitUsername = default(string))
        {
            Name = name;
            Description = description;
            // Description and implicit username stay null unless given, and null properties are
            // still serialized.
            ImplicitUsername = implicitUsername;
        }

        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "ImplicitUsername")]
        public string ImplicitUsername { get; set; }
    }
}
