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
    /// AuditActorDto
    /// </summary>
    [DataContract(Name = "AuditActorDto")]
    public partial class AuditActorDto : IEquatable<AuditActorDto>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AuditActorDto" /> class.
        /// </summary>
        /// <param name="actorType">actorType.</param>
        /// <param name="fullName">fullName.</param>
        /// <param name="id">id.</param>
        /// <param name="email">email.</param>
        public AuditActorDto(string actorType = default(string), string fullName = default(string), Guid? id = default(Guid?), string email = default(string))
        {
            // All arguments are optional and nothing is validated. An instance with every field
            // null is valid and serializes each field as null, because EmitDefaultValue is true.
            this.ActorType = actorType;
            this.FullName = fullName;
            this.Id = id;
            this.Email = email;

        }

        /// <summary>
        /// Gets or Sets ActorType
        /// </summary>
        [DataMember(Name = "actorType", EmitDefaultValue = true)]
        public string ActorType { get; set; }

        /// <summary>
        /// Gets or Sets FullName
        /// </summary>
        [DataMember(Name = "fullName", EmitDefaultValue = true)]
        public string FullName { get; set; }

        /// <summary>
        /// Gets or Sets Id
        /// </summary>
        [DataMember(Name = "id", EmitDefaultValue = true)]
        public Guid? Id { get; set; }

        /// <summary>
        /// Gets or Sets Email
        /// </summary>
        [DataMember(Name = "email", EmitDefaultValue = true)]
        public string Email { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            // The output spans several lines. A null field prints as an empty value after its
            // label.
            sb.Append("class AuditActorDto {\n");
            sb.Append("  ActorType: ").Append(ActorType).Append("\n");
            sb.Append("  FullName: ").Append(FullName).Append("\n");
            sb.Append("  Id: ").Append(Id).Append("\n");
            sb.Append("  Email: ").Append(Email).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // The output uses the DataMember names, for example "actorType", and is indented.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            return this.Equals(input as AuditActorDto);
        }

        /// <summary>
        /// Returns true if AuditActorDto instances are equal
        /// </summary>
        /// <param name="input">Instance of AuditActorDto to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(AuditActorDto input)
        {
            // A null argument is never equal. Equals(object) routes every non-AuditActorDto
            // through here as null.
            if (input == null)
                return false;
            // Each field matches when both sides are null or Equals agrees. Strings compare
            // ordinally and case-sensitively, so emails "A@x" and "a@x" differ.
            return 
                (
                    this.ActorType == input.ActorType ||
                    (this.ActorType != null &&
                    this.ActorType.Equals(input.ActorType))
                ) && 
                (
                    this.FullName == input.FullName ||
                    (this.FullName != null &&
                    this.FullName.Equals(input.FullName))
                ) && 
                (
                    this.Id == input.Id ||
                    (this.Id != null &&
                    this.Id.Equals(input.Id))
                ) && 
                (
                    this.Email == input.Email ||
                    (this.Email != null &&
                    this.Email.Equals(input.Email))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // Null fields are skipped instead of contributing a zero. For example,
                // {ActorType="a"} and {FullName="a"} both hash to 41*59 + hash("a") yet are not
                // equal. This is allowed, because only equal objects must share a hash.
                int hashCode = 41;
                if (this.ActorType != null)
                    hashCode = hashCode * 59 + this.ActorType.GetHashCode();
                if (this.FullName != null)
                    hashCode = hashCode * 59 + this.FullName.GetHashCode();
                if (this.Id != null)
                    hashCode = hashCode * 59 + this.Id.GetHashCode();
                if (this.Email != null)
                    hashCode = hashCode * 59 + this.Email.GetHashCode();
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
            // No rules are enforced, so any combination of values passes validation.
            yield break;
        }
    }

}
