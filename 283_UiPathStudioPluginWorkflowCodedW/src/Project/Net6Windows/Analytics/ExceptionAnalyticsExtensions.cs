using System;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analytics
{
    internal static class ExceptionAnalyticsExtensions
    {
        /// <summary>
        /// The error details sent with a failed command's analytics beside its message and stack trace:
        /// the exception's type and those of its inner exceptions, each with its message, outermost first.
        /// </summary>
        public static string GetErrorDetails(this Exception exception)
        {
            var details = new List<string>();
            for (var current = exception; current != null; current = current.InnerException)
            {
                details.Add($"{current.GetType().FullName}: {current.Message}");
            }

            return string.Join(" ---> ", details);
        }
    }
}
