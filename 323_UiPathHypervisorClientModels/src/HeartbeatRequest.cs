/*
 * Carries one heartbeat: a required timestamp and an integer machine count delta, plus an optional
 * size cap, spec key and license key, and two optional string lists naming machines to remove and
 * to shut down.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public class HeartbeatRequest
    {
        /// <summary>
        /// Initializes a new instance of the HeartbeatRequest class.
        /// </summary>
        public HeartbeatRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the HeartbeatRequest class.
        /// </summary>
        public HeartbeatRequest(System.DateTime timestamp, int machineCountDelta, int? sizeCap = default(int?), System.Guid? specKey = default(System.Guid?), string licenseKey = default(string), System.Collections.Generic.IList<string> machinesToRemove = default(System.Collections.Generic.IList<string>), System.Collections.Generic.IList<string> machinesToShutdown = default(System.Collections.Generic.IList<string>))
        {
            // Only timestamp and machineCountDelta are required; every other argument defaults to
            // null. The two lists are stored by reference, not copied, so changes the caller makes
            // to them after construction appear in the serialized request.
            SizeCap = sizeCap;
            SpecKey = specKey;
            LicenseKey = licenseKey;
            Timestamp = timestamp;
            // MachineCountDelta is a non-nullable int, so it cannot express "no value"; 0 is the
            // closest, and the type allows negative numbers.
            MachineCountDelta = machineCountDelta;
            MachinesToRemove = machinesToRemove;
            MachinesToShutdown = machinesToShutdown;
        }

        /// <summary>
        /// SizeCap and SpecKey are nullable and can be left unset, unlike Timestamp and
        /// MachineCountDelta, which always hold a value. A Timestamp left unset by the
        /// parameterless constructor is DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "SizeCap")]
        public int? SizeCap { get; set; }

        [JsonProperty(PropertyName = "SpecKey")]
        public System.Guid? SpecKey { get; set; }

        [JsonProperty(PropertyName = "LicenseKey")]
        public string LicenseKey { get; set; }

        [JsonProperty(PropertyName = "Timestamp")]
        public System.DateTime Timestamp { get; set; }

        [JsonProperty(PropertyName = "MachineCountDelta")]
        public int MachineCountDelta { get; set; }

        [JsonProperty(PropertyName = "MachinesToRemove")]
        public System.Collections.Generic.IList<string> MachinesToRemove { get; set; }

        [JsonProperty(PropertyName = "MachinesToShutdown")]
        public System.Collections.Generic.IList<string> MachinesToShutdown { get; set; }
    }
}
