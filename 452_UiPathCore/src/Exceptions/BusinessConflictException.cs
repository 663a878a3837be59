/*
 * Business fault for conflicts. It uses ErrorCode.ServerConflict when no code is given, and it can
 * optionally carry the ids of the resources involved.
 */
using System.Collections.Generic;

namespace UiPath.Core.Exceptions
{
    public class BusinessConflictException : BusinessFaultException
    {
        /// <summary>
        /// Null unless the three-argument constructor is used.
        /// </summary>
        public IEnumerable<long> ResourceIds { get; }
        public BusinessConflictException(string message) : base(ErrorCode.ServerConflict, message)
        {
        }

        public BusinessConflictException(ErrorCode code, string message) : base(code, message)
        {
        }

        public BusinessConflictException(ErrorCode errorCode, string message, IEnumerable<long> resourceIds) : base(errorCode, message)
        {
            ResourceIds = resourceIds;
        }
    }
}
