using System;
using System.Net;

namespace UiPath.Orchestrator.Application.Attributes
{
    /// <summary>
    /// Marks an action with the status code to answer when it throws the given exception type (or
    /// one derived from it); the exception filter picks the most specific match.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = true)]
    public class ExceptionHandlingAttribute : Attribute
    {
        public ExceptionHandlingAttribute(Type exceptionType, HttpStatusCode statusCode)
        {
            ExceptionType = exceptionType;
            StatusCode = statusCode;
        }

        public Type ExceptionType { get; }

        public HttpStatusCode StatusCode { get; }
    }
}
