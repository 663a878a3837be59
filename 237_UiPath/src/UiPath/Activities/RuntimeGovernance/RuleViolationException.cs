/*
 * Defines a serializable exception that carries a rule violation message.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Activities.RuntimeGovernance
{
    [Serializable]
    public class RuleViolationException : Exception
    {
        public RuleViolationException(string message) : base(message)
        {
            // Intentionally left blank
        }

        /// <summary>
        /// This constructor lets serialization rebuild the exception, and it only forwards to the
        /// base constructor.
        /// </summary>
        public RuleViolationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Intentionally left blank
        }
    }
}
