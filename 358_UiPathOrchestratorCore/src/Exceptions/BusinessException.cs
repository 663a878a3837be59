/*
 * Abstract base for business exceptions; both constructors pass the error code and localizable
 * message to LocalizedException and set the log severity to Error.
 */
using System;
using Abp.Logging;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Core.Exceptions
{
    [Serializable]
    public abstract class BusinessException : LocalizedException
    {
        public BusinessException(ErrorCode code, LocalizableMessage message)
            : base(code, message)
        {
            Severity = LogSeverity.Error;
        }

        public BusinessException(ErrorCode code, LocalizableMessage message, Exception innerException)
            : base(code, message, innerException)
        {
            Severity = LogSeverity.Error;
        }
    }
}
