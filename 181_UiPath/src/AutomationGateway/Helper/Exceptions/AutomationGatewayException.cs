/*
 * Exception type for gateway helper failures, with an optional inner cause.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.AutomationGateway.Helper.Exceptions
{
    [Serializable]
    public class AutomationGatewayException : Exception
    {
        public AutomationGatewayException(string message, Exception innerException = null)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// Deserialization constructor that the [Serializable] exception pattern needs.
        /// </summary>
        protected AutomationGatewayException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }
}
