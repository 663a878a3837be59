using System;
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class Snapshot
    /// </summary>
    public partial class Snapshot
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Snapshot" /> class.
        /// </summary>
        public Snapshot()
        {
            // With this constructor Key stays at Guid.Empty and Name stays null, even though the
            // other constructor requires both.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Snapshot" /> class.
        /// </summary>
        /// <param name="key">Key (required).</param>
        /// <param name="name">Name (required).</param>
        /// <param name="description">Description.</param>
        /// <param name="insertedDateTime">InsertedDateTime.</param>
        /// <param name="state">State.</param>
        public Snapshot(System.Guid key, string name, string description = default(string), System.DateTime? insertedDateTime = default(System.DateTime?), SnapshotState? state = default(SnapshotState?))
        {
            // Key and Name are required arguments, but neither is checked here, so Guid.Empty or a
            // null Name is accepted.
            Key = key;
            Name = name;
            Description = description;
            // InsertedDateTime and State are nullable, so an omitted value stays null instead of
            // taking an enum or date default.
            InsertedDateTime = insertedDateTime;
            State = state;
            CustomInit();
        }
    
        /// <summary>
        /// Gets or Sets Key
        /// </summary>
        [JsonProperty(PropertyName = "Key")]
        public System.Guid Key { get; set; }
        /// <summary>
        /// Gets or Sets Name
        /// </summary>
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets or Sets Description
        /// </summary>
        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }
        /// <summary>
        /// Gets or Sets InsertedDateTime
        /// </summary>
        [JsonProperty(PropertyName = "InsertedDateTime")]
        public System.DateTime? InsertedDateTime { get; set; }
        /// <summary>
        /// Gets or Sets State
        /// </summary>
        [JsonProperty(PropertyName = "State")]
        public SnapshotState? State { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary> 
        partial void CustomInit();
    }
}
