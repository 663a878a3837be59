/*
 * Signals an unauthorized request with an ApplicationErrorCode chosen by the caller, unlike
 * ConnectorUnauthorizedException, which fixes its code. Its constructors match those of
 * CustomForbiddenException one for one. All of them pass to CustomException, which stores the code
 * and copies dictionary or single-entry data into Exception.Data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace UiPath.TestManagementHub.Common.Exceptions
{
    [Serializable]
    public class CustomUnauthorizedException : CustomException
    {
        public CustomUnauthorizedException(ApplicationErrorCode applicationErrorCode, string message) : base(applicationErrorCode, message)
        {
        }

        public CustomUnauthorizedException(ApplicationErrorCode applicationErrorCode, string message, Exception innerException) : base(applicationErrorCode, message, innerException)
        {
        }

        public CustomUnauthorizedException(ApplicationErrorCode applicationErrorCode, string message, IDictionary<string, object> data) : base(applicationErrorCode, message, data)
        {
        }

        public CustomUnauthorizedException(ApplicationErrorCode applicationErrorCode, string message, Exception innerException, IDictionary<string, object> data) : base(applicationErrorCode, message, innerException, data)
        {
        }

        public CustomUnauthorizedException(ApplicationErrorCode applicationErrorCode, string message, KeyValuePair<string, object> data) : base(applicationErrorCode, message, data)
        {
        }

        /// <summary>
        /// The pair is added only when its key is non-empty, and only after the message and inner
        /// exception have been set by the chained constructor.
        /// </summary>
        public CustomUnauthorizedException(ApplicationErrorCode applicationErrorCode, string message, Exception innerException, KeyValuePair<string, object> data) : base(applicationErrorCode, message, innerException, data)
        {
        }

        /// <summary>
        /// Used for deserialization; it forwards info and context and sets nothing itself.
        /// </summary>
        protected CustomUnauthorizedException
            (SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
