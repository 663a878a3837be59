/*
 * Holds what the API exception filter returns: the HTTP status plus either a code and message, a
 * single error result, or per-key results for batch failures.
 */
using System.Collections.Generic;
using System.Net;
using UiPath.Orchestrator.Application.Helpers;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Application.Filters
{
    public class ErrorDetails
    {
        public HttpStatusCode StatusCode { get; set; }
        public ErrorCode ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public ErrorResult SingleErrorResult { get; set; }
        public IDictionary<string, ErrorResult> MultipleErrorResults { get; } = new Dictionary<string, ErrorResult>();

    }
}
