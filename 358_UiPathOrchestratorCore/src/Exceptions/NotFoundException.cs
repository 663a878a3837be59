/*
 * Business exception for an entity that does not exist. The Type constructor builds the
 * "EntityDoesNotExist" message from the type name and drops a leading "Ui", so UiRobot becomes
 * Robot, while Robot stays Robot.
 */
using System;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Core.Exceptions
{
    [Serializable]
    public class NotFoundException : BusinessException
    {
        public NotFoundException(ErrorCode errorCode, LocalizableMessage message)
            : base(errorCode, message)
        {
        }

        public NotFoundException(ErrorCode errorCode, LocalizableMessage message, Exception innerException)
            : base(errorCode, message, innerException)
        {
        }

        public NotFoundException(Type type)
            : base(ErrorCode.NotFoundError, LocalizableMessage.Create("EntityDoesNotExist", type.Name.StartsWith("Ui", StringComparison.Ordinal) ? type.Name.Substring(2) : type.Name))
        {
        }
    }
}
