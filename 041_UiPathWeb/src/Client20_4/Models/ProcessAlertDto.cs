namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    using ProcessAlertDtoSeverity = UiPath.Web.Client20_10.Models.ProcessAlertDtoSeverity;

    /// <summary>
    /// Represents a process alert model.
    /// </summary>
    public partial class ProcessAlertDto
    {
        /// <summary>
        /// Initializes a new instance of the ProcessAlertDto class.
        /// </summary>
        public ProcessAlertDto()
        {
            // The parameterless constructor leaves Message, RobotName and ProcessName null, so
            // Validate throws until they are set.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ProcessAlertDto class.
        /// </summary>
        /// <param name="message">Gets or sets the alert message, max length 512
        /// characters</param>
        /// <param name="severity">Gets or sets the alert severity.</param>
        /// <param name="robotName">Gets or sets the robot name, max length 512
        /// characters</param>
        /// <param name="processName">Gets or sets the process name, max length
        /// 512 characters</param>
        /// <param name="id">Gets or sets the id of this instance. It is
        /// recommended to provide it in order to correctly identify the
        /// record.</param>
        public ProcessAlertDto(string message, ProcessAlertDtoSeverity severity, string robotName, string processName, Guid? id = default(Guid?))
        {
            // Severity is a non-nullable enum, so it is always serialized, and its default value
            // is sent if it is never set. Id is optional.
            Message = message;
            Severity = severity;
            RobotName = robotName;
            ProcessName = processName;
            Id = id;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();



        /// <summary>
        /// Gets or sets the alert message, max length 512 characters
        /// </summary>
        [JsonProperty(PropertyName = "Message")]
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the alert severity. Possible values include: 'Info',
        /// 'Success', 'Warn', 'Error', 'Fatal'
        /// </summary>
        [JsonProperty(PropertyName = "Severity")]
        public ProcessAlertDtoSeverity Severity { get; set; }

        /// <summary>
        /// Gets or sets the robot name, max length 512 characters
        /// </summary>
        [JsonProperty(PropertyName = "RobotName")]
        public string RobotName { get; set; }

        /// <summary>
        /// Gets or sets the process name, max length 512 characters
        /// </summary>
        [JsonProperty(PropertyName = "ProcessName")]
        public string ProcessName { get; set; }

        /// <summary>
        /// Gets or sets the id of this instance. It is recommended to provide
        /// it in order to correctly identify the record.
        /// </summary>
        [JsonProperty(PropertyName = "Id")]
        public Guid? Id { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // The null checks for all three required strings run before any length check. A null
            // value therefore always reports CannotBeNull, never a length error.
            if (Message == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Message");
            }
            if (RobotName == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "RobotName");
            }
            if (ProcessName == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "ProcessName");
            }
            if (Message != null)
            {
                // A length of 512 passes and 513 throws. Empty strings are accepted.
                if (Message.Length > 512)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "Message", 512);
                }
                // The Length of a string is never negative, so this branch and the matching
                // branches for RobotName and ProcessName never run.
                if (Message.Length < 0)
                {
                    throw new ValidationException(ValidationRules.MinLength, "Message", 0);
                }
            }
            // RobotName has the same 512 limit as Message. Its checks run only after Message has
            // passed.
            if (RobotName != null)
            {
                if (RobotName.Length > 512)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "RobotName", 512);
                }
                if (RobotName.Length < 0)
                {
                    throw new ValidationException(ValidationRules.MinLength, "RobotName", 0);
                }
            }
            // ProcessName is checked last, so a failure here means Message and RobotName are both
            // within their limits.
            if (ProcessName != null)
            {
                if (ProcessName.Length > 512)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "ProcessName", 512);
                }
                if (ProcessName.Length < 0)
                {
                    throw new ValidationException(ValidationRules.MinLength, "ProcessName", 0);
                }
            }
        }
    }
    /// <summary>
    /// Converts severity to and from its exact, case-sensitive wire names.
    /// </summary>
    internal static class ProcessAlertDtoSeverityEnumExtension
    {
        internal static string ToSerializedValue(this ProcessAlertDtoSeverity? value)
        {
            // A null severity gives a null string.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this ProcessAlertDtoSeverity value)
        {
            switch( value )
            {
                case ProcessAlertDtoSeverity.Info:
                    return "Info";
                case ProcessAlertDtoSeverity.Success:
                    return "Success";
                case ProcessAlertDtoSeverity.Warn:
                    return "Warn";
                case ProcessAlertDtoSeverity.Error:
                    return "Error";
                case ProcessAlertDtoSeverity.Fatal:
                    return "Fatal";
            }
            // Any value outside the five named members serializes to null.
            return null;
        }

        internal static ProcessAlertDtoSeverity? ParseProcessAlertDtoSeverity(this string value)
        {
            switch( value )
            {
                case "Info":
                    return ProcessAlertDtoSeverity.Info;
                case "Success":
                    return ProcessAlertDtoSeverity.Success;
                case "Warn":
                    return ProcessAlertDtoSeverity.Warn;
                case "Error":
                    return ProcessAlertDtoSeverity.Error;
                case "Fatal":
                    return ProcessAlertDtoSeverity.Fatal;
            }
            // Any unknown text, for example "warn" in lower case, parses to null.
            return null;
        }
    }
}
