using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// AuditEventApiDto
    /// </summary>
    [DataContract(Name = "AuditEventApiDto")]
    public partial class AuditEventApiDto : IEquatable<AuditEventApiDto>, IValidatableObject
    {

        /// <summary>
        /// Gets or Sets Version
        /// </summary>
        [DataMember(Name = "version", EmitDefaultValue = false)]
        public AuditVersion? _Version { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="AuditEventApiDto" /> class.
        /// </summary>
        /// <param name="version">version.</param>
        /// <param name="detailsVersion">detailsVersion.</param>
        /// <param name="source">source.</param>
        /// <param name="category">category.</param>
        /// <param name="action">action.</param>
        /// <param name="operationId">operationId.</param>
        /// <param name="actor">actor.</param>
        /// <param name="eventTimestamp">eventTimestamp.</param>
        /// <param name="details">details.</param>
        public AuditEventApiDto(AuditVersion? version = default(AuditVersion?), string detailsVersion = default(string), string source = default(string), string category = default(string), string action = default(string), Guid operationId = default(Guid), AuditActorDto actor = default(AuditActorDto), DateTime eventTimestamp = default(DateTime), Object details = default(Object))
        {
            // Defaults leave OperationId as Guid.Empty and EventTimestamp as DateTime.MinValue.
            // Those members have EmitDefaultValue = false, so they are left out of serialized JSON
            // when still at these defaults. A null version is left out the same way.
            this._Version = version;
            this.DetailsVersion = detailsVersion;
            this.Source = source;
            this.Category = category;
            this.Action = action;
            this.OperationId = operationId;
            this.Actor = actor;
            this.EventTimestamp = eventTimestamp;
            this.Details = details;

        }

        /// <summary>
        /// Gets or Sets DetailsVersion
        /// </summary>
        [DataMember(Name = "detailsVersion", EmitDefaultValue = true)]
        public string DetailsVersion { get; set; }

        /// <summary>
        /// Gets or Sets Source
        /// </summary>
        [DataMember(Name = "source", EmitDefaultValue = true)]
        public string Source { get; set; }

        /// <summary>
        /// Gets or Sets Category
        /// </summary>
        [DataMember(Name = "category", EmitDefaultValue = true)]
        public string Category { get; set; }

        /// <summary>
        /// Gets or Sets Action
        /// </summary>
        [DataMember(Name = "action", EmitDefaultValue = true)]
        public string Action { get; set; }

        /// <summary>
        /// Gets or Sets OperationId
        /// </summary>
        [DataMember(Name = "operationId", EmitDefaultValue = false)]
        public Guid OperationId { get; set; }

        /// <summary>
        /// Gets or Sets Actor
        /// </summary>
        [DataMember(Name = "actor", EmitDefaultValue = false)]
        public AuditActorDto Actor { get; set; }

        /// <summary>
        /// Gets or Sets EventTimestamp
        /// </summary>
        [DataMember(Name = "eventTimestamp", EmitDefaultValue = false)]
        public DateTime EventTimestamp { get; set; }

        /// <summary>
        /// Gets or Sets Details
        /// </summary>
        [DataMember(Name = "details", EmitDefaultValue = true)]
        public Object Details { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class AuditEventApiDto {\n");
            // A null _Version prints as an empty value after its label.
            sb.Append("  _Version: ").Append(_Version).Append("\n");
            sb.Append("  DetailsVersion: ").Append(DetailsVersion).Append("\n");
            sb.Append("  Source: ").Append(Source).Append("\n");
            sb.Append("  Category: ").Append(Category).Append("\n");
            sb.Append("  Action: ").Append(Action).Append("\n");
            sb.Append("  OperationId: ").Append(OperationId).Append("\n");
            sb.Append("  Actor: ").Append(Actor).Append("\n");
            // EventTimestamp is formatted with the current culture, so this text varies between
            // machines.
            sb.Append("  EventTimestamp: ").Append(EventTimestamp).Append("\n");
            sb.Append("  Details: ").Append(Details).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            return this.Equals(input as AuditEventApiDto);
        }

        /// <summary>
        /// Returns true if AuditEventApiDto instances are equal
        /// </summary>
        /// <param name="input">Instance of AuditEventApiDto to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(AuditEventApiDto input)
        {
            if (input == null)
                return false;
            // _Version is a nullable value type, so Equals handles null on either side without a
            // null check. EventTimestamp compares by ticks only: the same tick count with
            // different DateTimeKind counts as equal. Details uses whatever Equals its runtime
            // type defines.
            return 
                (
                    this._Version == input._Version ||
                    (this._Version.Equals(input._Version))
                ) && 
                (
                    this.DetailsVersion == input.DetailsVersion ||
                    (this.DetailsVersion != null &&
                    this.DetailsVersion.Equals(input.DetailsVersion))
                ) && 
                (
                    this.Source == input.Source ||
                    (this.Source != null &&
                    this.Source.Equals(input.Source))
                ) && 
                (
                    this.Category == input.Category ||
                    (this.Category != null &&
                    this.Category.Equals(input.Category))
                ) && 
                (
                    this.Action == input.Action ||
                    (this.Action != null &&
                    this.Action.Equals(input.Action))
                ) && 
                (
                    this.OperationId == input.OperationId ||
                    (this.OperationId != null &&
                    this.OperationId.Equals(input.OperationId))
                ) && 
                (
                    this.Actor == input.Actor ||
                    (this.Actor != null &&
                    this.Actor.Equals(input.Actor))
                ) && 
                (
                    this.EventTimestamp == input.EventTimestamp ||
                    (this.EventTimestamp != null &&
                    this.EventTimestamp.Equals(input.EventTimestamp))
                ) && 
                (
                    this.Details == input.Details ||
                    (this.Details != null &&
                    this.Details.Equals(input.Details))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Arithmetic wraps on overflow instead of throwing, since each field multiplies the
            // running value by 59.
            unchecked // Overflow is fine, just wrap
            {
                int hashCode = 41;
                // _Version is hashed even when null; a null nullable hashes to 0. With a null
                // version the running value after this line is 41*59 + 0 = 2419.
                hashCode = hashCode * 59 + this._Version.GetHashCode();
                if (this.DetailsVersion != null)
                    hashCode = hashCode * 59 + this.DetailsVersion.GetHashCode();
                if (this.Source != null)
                    hashCode = hashCode * 59 + this.Source.GetHashCode();
                if (this.Category != null)
                    hashCode = hashCode * 59 + this.Category.GetHashCode();
                if (this.Action != null)
                    hashCode = hashCode * 59 + this.Action.GetHashCode();
                if (this.OperationId != null)
                    hashCode = hashCode * 59 + this.OperationId.GetHashCode();
                if (this.Actor != null)
                    hashCode = hashCode * 59 + this.Actor.GetHashCode();
                if (this.EventTimestamp != null)
                    hashCode = hashCode * 59 + this.EventTimestamp.GetHashCode();
                if (this.Details != null)
                    hashCode = hashCode * 59 + this.Details.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // No rules are enforced. Default OperationId and EventTimestamp values, a null version
            // and a null actor all pass.
            yield break;
        }
    }

}
