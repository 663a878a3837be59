using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class SnapshotsEditParameters
    /// </summary>
    public partial class SnapshotsEditParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SnapshotsEditParameters" /> class.
        /// </summary>
        public SnapshotsEditParameters()
        {
            // Request stays null until it is set.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SnapshotsEditParameters" /> class.
        /// </summary>
        /// <param name="request">request.</param>
        public SnapshotsEditParameters(CaptureOrEditSnapshotRequest request = default(CaptureOrEditSnapshotRequest))
        {
            // The request object is stored as the same reference, so later changes to it show up
            // in this wrapper.
            Request = request;
            CustomInit();
        }
    
        /// <summary>
        /// Gets or Sets Request
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public CaptureOrEditSnapshotRequest Request { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
