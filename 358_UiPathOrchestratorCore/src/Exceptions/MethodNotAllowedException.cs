/*
 * Business exception with no behavior of its own; it forwards the code, the message and an
 * optional inner exception to BusinessException, so it is logged at Error severity.
 */
using System;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Core.Exceptions
{
    [Serializable]
    public class MethodNotAllowedException : BusinessException
    {
        public MethodNotAllowedException(ErrorCode errorCode, LocalizableMessage message)
            : base(errorCode, message)
        { }

        public MethodNotAllowedException(ErrorCode errorCode, LocalizableMessage message, Exception innerException)
            : base(errorCode, message, innerException)
        { }
    }
}
