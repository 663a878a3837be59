/*
 * Reports an operation that cannot proceed, with an ApplicationErrorCode chosen by the caller.
 * Like the other CustomException types, it offers message, inner-exception, dictionary and
 * single-entry overloads. These only forward to the base, so all handling of the code and of Data
 * lives in CustomException.
 */
using System;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Common.Exceptions
{
    public class CustomInvalidOperationException : CustomException
    {
        public CustomInvalidOperationException(ApplicationErrorCode applicationErrorCode, string message) :
            base(applicationErrorCode, message)
        {
        }

        public CustomInvalidOperationException(
            ApplicationErrorCode applicationErrorCode,
            string message,
            Exception innerException) : base(applicationErrorCode, message, innerException)
        {
        }

        /// <summary>
        /// A null dictionary is accepted here and simply leaves Data empty.
        /// </summary>
        public CustomInvalidOperationException(
            ApplicationErrorCode applicationErrorCode,
            string message,
            IDictionary<string, object> data) : base(applicationErrorCode, message, data)
        {
        }

        public CustomInvalidOperationException(
            ApplicationErrorCode applicationErrorCode,
            string message,
            Exception innerException,
            IDictionary<string, object> data) : base(applicationErrorCode, message, innerException, data)
        {
        }

        /// <summary>
        /// If the pair's key is null or empty, the entry is silently dropped and Data stays empty.
        /// </summary>
        public CustomInvalidOperationException(
            ApplicationErrorCode applicationErrorCode,
            string message,
            KeyValuePair<string, object> data) : base(applicationErrorCode, message, data)
        {
        }

        public CustomInvalidOperationException(
            ApplicationErrorCode applicationErrorCode,
            string message,
            Exception innerException,
            KeyValuePair<string, object> data) : base(applicationErrorCode, message, innerException, data)
        {
        }
    }
}
