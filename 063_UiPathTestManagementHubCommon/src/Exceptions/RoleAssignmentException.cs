/*
 * Role assignment error with an error code chosen by the caller, plus a serialization constructor
 * so it can be rebuilt from serialized data.
 */
using System.Runtime.Serialization;

namespace UiPath.TestManagementHub.Common.Exceptions
{
    [Serializable]
    public class RoleAssignmentException : CustomException
    {
        public RoleAssignmentException(ApplicationErrorCode code, string message)
            : base(code, message) { }

        protected RoleAssignmentException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
