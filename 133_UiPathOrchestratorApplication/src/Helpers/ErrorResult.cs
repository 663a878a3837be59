/*
 * Immutable error payload pairing a message and numeric code with optional resource ids, which
 * stay null when the caller passes none.
 */
using System.Collections.Generic;

namespace UiPath.Orchestrator.Application.Helpers
{
    public class ErrorResult
    {
        public ErrorResult(string message, int errorCode, IEnumerable<long> resourceIds = null)
        {
            Message = message;
            ErrorCode = errorCode;
            ResourceIds = resourceIds;
        }

        public string Message { get; }
        public int ErrorCode { get; }
        public IEnumerable<long> ResourceIds { get; }
    }
}
