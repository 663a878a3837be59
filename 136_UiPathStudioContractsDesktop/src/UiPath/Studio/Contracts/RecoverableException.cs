using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// An error that the user can recover from: it is shown with its message (under the title when
    /// one is given) rather than reported as a crash.
    /// </summary>
    public class RecoverableException : Exception
    {
        public RecoverableException(string message, string title = null, Exception exception = null)
            : base(message, exception)
        {
            Title = title;
        }

        public RecoverableException(string message, Exception innerException)
            : this(message, null, innerException)
        {
        }

        public string Title { get; }

        /// <summary>More about the error, shown on request beside its message.</summary>
        public string ErrorDetails { get; private set; }

        public void SetErrorDetails(string errorDetails) => ErrorDetails = errorDetails;

        /// <summary>Whether the message is shown to the user.</summary>
        public bool ShouldDisplayMessage { get; private set; }

        public void SetShouldDisplayMessage(bool shouldDisplayMessage) => ShouldDisplayMessage = shouldDisplayMessage;

        /// <summary>Whether the error is kept from the user altogether (it is only logged).</summary>
        public bool ShouldHideException { get; private set; }

        public void SetShouldHideException(bool shouldHideException) => ShouldHideException = shouldHideException;
    }

    /// <summary>An error that the studio cannot go on after: it is reported, not shown as a recoverable message.</summary>
    public class CriticalException : Exception
    {
        public CriticalException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
