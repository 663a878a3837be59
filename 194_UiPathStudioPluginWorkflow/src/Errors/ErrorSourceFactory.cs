using System;
using System.Activities.Validation;
using System.Diagnostics;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Errors
{
    /// <summary>
    /// Makes the errors that the workflow validation reports for a file: from a message and its
    /// level, from a workflow validation error (a warning stays a warning), or from an exception
    /// met while validating.
    /// </summary>
    public static class ErrorSourceFactory
    {
        public static ErrorSource CreateErrorSource(string description, string filePath, TraceLevel level)
        {
            return new ErrorSource(description, filePath) { Level = level };
        }

        public static ErrorSource CreateErrorSource(ValidationError validationError, string filePath)
        {
            return CreateErrorSource(validationError.Message, filePath, validationError.IsWarning ? TraceLevel.Warning : TraceLevel.Error);
        }

        public static ErrorSource CreateErrorSource(Exception exception, string filePath)
        {
            return CreateErrorSource(exception.Message, filePath, TraceLevel.Error);
        }
    }
}
