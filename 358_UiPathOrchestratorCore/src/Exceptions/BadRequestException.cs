namespace UiPath.Orchestrator.Core.Exceptions
{
    using System;
    using UiPath.Orchestrator.Resources.Enums;

    /// <summary>
    /// Bad request exception.
    /// </summary>
    [Serializable]
    public class BadRequestException : BusinessException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BadRequestException"/> class.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="message">The message.</param>
        public BadRequestException(ErrorCode errorCode, LocalizableMessage message)
            : base(errorCode, message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BadRequestException" /> class.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="message">The message.</param>
        /// <param name="innerException">Inner exception</param>
        public BadRequestException(ErrorCode errorCode, LocalizableMessage message, Exception innerException)
            : base(errorCode, message, innerException)
        {
        }
    }
}
