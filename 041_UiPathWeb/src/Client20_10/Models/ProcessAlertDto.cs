/*
 * Represents an alert about a process run, with a message, a severity, the robot and process names
 * and an optional Guid id. Json.NET maps it through PascalCase keys, and Severity is stored as a
 * ProcessAlertDtoSeverity enum. Validate first requires the three strings to be non-null, checking
 * Message, then RobotName, then ProcessName. It then limits each of them to 512 characters. The
 * first rule broken throws a ValidationException, and the remaining rules are not checked.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;

    public partial class ProcessAlertDto
    {
        /// <summary>
        /// Initializes a new instance of the ProcessAlertDto class.
        /// </summary>
        public ProcessAlertDto()
        {
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ProcessAlertDto class.
        /// </summary>
        public ProcessAlertDto(string message, ProcessAlertDtoSeverity severity, string robotName, string processName, System.Guid? id = default(System.Guid?))
        {
            Message = message;
            // Severity is a non-nullable enum, so the parameterless constructor leaves it at Info,
            // the member with value 0. Validate cannot tell that it was never set.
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

        [JsonProperty(PropertyName = "Message")]
        public string Message { get; set; }

        /// <summary>
        /// Possible values include: 'Info', 'Success', 'Warn', 'Error', 'Fatal'
        /// </summary>
        [JsonProperty(PropertyName = "Severity")]
        public ProcessAlertDtoSeverity Severity { get; set; }

        [JsonProperty(PropertyName = "RobotName")]
        public string RobotName { get; set; }

        [JsonProperty(PropertyName = "ProcessName")]
        public string ProcessName { get; set; }

        /// <summary>
        /// Id is the only optional member, and Validate does not check it.
        /// </summary>
        [JsonProperty(PropertyName = "Id")]
        public System.Guid? Id { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Empty strings pass these checks; only null fails.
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
            // The length checks run only after every null check has passed, so a missing
            // ProcessName is reported before an overlong Message.
            if (Message != null)
            {
                // For example, a 512-character message passes, while 513 characters throw
                // MaxLength with the limit 512. RobotName and ProcessName below use the same
                // bound.
                if (Message.Length > 512)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "Message", 512);
                }
                if (Message.Length < 0)
                {
                    throw new ValidationException(ValidationRules.MinLength, "Message", 0);
                }
            }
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
}
