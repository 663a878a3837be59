/*
 * Serializable pointer to an activity in a workflow, identified by ActivityIdRef or ActivityId.
 * The local Id and the derived flags are left out of JSON.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.Studio.Plugin.Workflow.Shared.Debugger.Common.Models
{
    [Serializable]
    public class WorkflowLocation
    {
        public WorkflowLocation()
        {
            // Each instance gets a fresh GUID. Because Id is ignored by JSON, an instance
            // deserialized from JSON also gets a new Id.
            this.Id = Guid.NewGuid().ToString();
        }

        [JsonIgnore]
        public string Id { get; set; }

        public string ActivityIdRef { get; set; }

        public string ActivityId { get; set; }

        public string ActivityName { get; set; }

        [JsonIgnore]
        public bool HasActivityIdRef => !string.IsNullOrEmpty(this.ActivityIdRef);

        [JsonIgnore]
        public bool HasActivityId => !string.IsNullOrEmpty(this.ActivityId);

        /// <summary>
        /// Valid when at least one of the two ids is non-empty; the property is virtual, so
        /// subclasses may override it.
        /// </summary>
        [JsonIgnore]
        public virtual bool IsValid => this.HasActivityIdRef || this.HasActivityId;
    }
}
