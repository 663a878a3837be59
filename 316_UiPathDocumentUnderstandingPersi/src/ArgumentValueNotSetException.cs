/*
 * Defines an ArgumentException raised when an activity argument has no value set, with its message
 * built from a resource format string.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Resources = UiPath.DocumentUnderstanding.Persistence.Properties.UiPath_DocumentUnderstanding_Persistence;

namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    ///     Exception that occurs when no value is set for an argument
    /// </summary>
    [Serializable]
    public class ArgumentValueNotSetException : ArgumentException
    {
        /// <summary>
        /// The argument name fills the placeholder in the ValueNotSetForArgument resource template.
        /// </summary>
        public ArgumentValueNotSetException(string argumentName)
            : base(string.Format(Resources.ValueNotSetForArgument, argumentName))
        {
        }

        /// <summary>
        /// Serialization constructor that passes the serialized state straight to the base
        /// exception.
        /// </summary>
        protected ArgumentValueNotSetException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
