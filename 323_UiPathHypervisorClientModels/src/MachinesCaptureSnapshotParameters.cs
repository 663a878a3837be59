namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class MachinesCaptureSnapshotParameters
    {
        /// <summary>
        /// Initializes a new instance of the MachinesCaptureSnapshotParameters
        /// class.
        /// </summary>
        public MachinesCaptureSnapshotParameters()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MachinesCaptureSnapshotParameters
        /// class.
        /// </summary>
        /// <param name="request">MachinesCaptureSnapshotParameters</param>
        public MachinesCaptureSnapshotParameters(CaptureOrEditSnapshotRequest request = default(CaptureOrEditSnapshotRequest))
        {
            // Wraps the snapshot request under lowercase "request".
            Request = request;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// The same request type serves both capture and edit.
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public CaptureOrEditSnapshotRequest Request { get; set; }

    }
}
