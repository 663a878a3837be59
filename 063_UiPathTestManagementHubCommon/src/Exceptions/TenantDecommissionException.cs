/*
 * Tenant decommission error that takes an error code and a message chosen by the caller.
 */
using System.Runtime.Serialization;

namespace UiPath.TestManagementHub.Common.Exceptions
{
    [Serializable]
    public class TenantDecommissionException : CustomException
    {
        public TenantDecommissionException(ApplicationErrorCode applicationErrorCode, string message)
            : base(applicationErrorCode, message)
        {
        }

        /// <summary>
        /// Protected serialization constructor that lets the base class rebuild the exception from
        /// SerializationInfo.
        /// </summary>
        protected TenantDecommissionException
            (SerializationInfo serializationInfo, StreamingContext streamingContext) :
            base(serializationInfo, streamingContext)
        { }
    }
}
