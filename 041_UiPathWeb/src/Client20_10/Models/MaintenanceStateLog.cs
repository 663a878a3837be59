namespace UiPath.Web.Client20_10.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    
    /// <summary>
    /// One entry of a maintenance history: the state that applied and when it was recorded. Both
    /// fields are optional and may be absent in a response.
    /// </summary>
    public class MaintenanceStateLog    {
        /// <summary>
        /// Initializes a new instance of the MaintenanceStateLog class.
        /// </summary>
        public MaintenanceStateLog()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MaintenanceStateLog class.
        /// </summary>
        public MaintenanceStateLog(MaintenanceStateLogState? state = default(MaintenanceStateLogState?), System.DateTime? timeStamp = default(System.DateTime?))
        {
            // The constructor only copies its arguments; nothing is checked here.
            State = state;
            TimeStamp = timeStamp;
        }
    
        /// <summary>
        /// Gets or sets the State value.
        /// </summary>
        [JsonProperty(PropertyName = "state")]
        public MaintenanceStateLogState? State { get; set; }
    
        /// <summary>
        /// Gets or sets the TimeStamp value.
        /// </summary>
        [JsonProperty(PropertyName = "timeStamp")]
        public System.DateTime? TimeStamp { get; set; }
    }
}
