/*
 * Defines a localized exception for identity server failures. Both constructors, with and without
 * an inner exception, pass the error code and message to LocalizedException and then set the
 * severity to Error.
 */
using System;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Core.Exceptions
{
    [Serializable]
    public class IdentityServerException : LocalizedException
    {
        public IdentityServerException(ErrorCode errorCode, LocalizableMessage message)
            : base(errorCode, message)
        {
            Severity = Abp.Logging.LogSeverity.Error;
        }

        public IdentityServerException(ErrorCode errorCode, LocalizableMessage message, Exception innerException)
            : base(errorCode, message, innerException)
        {
            Severity = Abp.Logging.LogSeverity.Error;
        }
    }
}
