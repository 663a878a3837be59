using System.Net;
using Microsoft.AspNetCore.Mvc;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Web.Common.Helpers
{
    public static class ErrorResultBuilder
    {
        /// <summary>
        /// An answer with the status and a body of the message and the error code's number.
        /// </summary>
        public static IActionResult Build(HttpStatusCode statusCode, ErrorCode errorCode, string message)
            => new ObjectResult(new { message, errorCode = (int)errorCode }) { StatusCode = (int)statusCode };
    }
}
