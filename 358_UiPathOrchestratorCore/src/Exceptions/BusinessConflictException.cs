namespace UiPath.Orchestrator.Core.Exceptions
{
    using System;
    using System.Collections.Generic;
    using UiPath.Orchestrator.Resources.Enums;

    /// <summary>
    /// Raised when a request conflicts with current state, such as a feature being disabled.
    /// </summary>
    [Serializable]
    public class BusinessConflictException : BusinessException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessConflictException"/> class.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="message">The message.</param>
        public BusinessConflictException(ErrorCode code, LocalizableMessage message)
            : base(code, message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessConflictException"/> class.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public BusinessConflictException(ErrorCode code, LocalizableMessage message, Exception innerException)
            : base(code, message, innerException)
        {
        }

        /// <summary>
        /// Optional ids of the resources involved; null unless the thrower sets it.
        /// </summary>
        public IEnumerable<long> ResourceIds { get; set; }
    }
}
