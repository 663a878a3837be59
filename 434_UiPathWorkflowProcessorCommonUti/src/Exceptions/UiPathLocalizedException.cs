using System;

namespace UiPath.WorkflowProcessor.Common.Exceptions
{
    /// <summary>A failure whose message is already a localized text for the user.</summary>
    public class UiPathLocalizedException : Exception
    {
        public UiPathLocalizedException(string message)
            : base(message)
        {
        }

        public UiPathLocalizedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
