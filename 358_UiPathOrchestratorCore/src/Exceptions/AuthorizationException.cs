namespace UiPath.Orchestrator.Core.Exceptions
{
    using System;
    using Resources.Enums;

    /// <summary>
    /// Uses localized message keys, so the text is resolved at display time.
    /// </summary>
    [Serializable]
    public class AuthorizationException : LocalizedException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthorizationException" /> class.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="message">The message.</param>
        public AuthorizationException(ErrorCode errorCode, LocalizableMessage message)
            : base(errorCode, message)
        {
        }
    }
}
