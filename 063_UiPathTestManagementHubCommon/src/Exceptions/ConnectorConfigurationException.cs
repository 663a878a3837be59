/*
 * Reports a connector configuration problem with an ApplicationErrorCode chosen by the caller. It
 * either wraps the underlying exception or attaches one key-value entry, and CustomException
 * handles both.
 */
using System;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Common.Exceptions
{
    public class ConnectorConfigurationException : CustomException
    {
        public ConnectorConfigurationException(
            ApplicationErrorCode applicationErrorCode,
            string message, 
            Exception innerException) : base(applicationErrorCode, message, innerException)
        {
            
        }

        /// <summary>
        /// Only this overload records data; the overload above adds nothing to Data.
        /// </summary>
        public ConnectorConfigurationException(
            ApplicationErrorCode applicationErrorCode, 
            string message, 
            KeyValuePair<string, object> data) : base(applicationErrorCode, message, data)
        {
        }
    }
}
