namespace UiPath.Orchestrator.Core.Exceptions
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class BatchException : Exception
    {
        /// <summary>
        /// Keyed by item name; the parameterless and message-only constructors leave it empty.
        /// </summary>
        public Dictionary<string, Exception> Exceptions { get; } = new Dictionary<string, Exception>();

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchException"/> class.
        /// </summary>
        public BatchException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchException"/> class.
        /// </summary>
        /// <param name="exceptions">Exceptions</param>
        public BatchException(Dictionary<string, Exception> exceptions)
        {
            // Replaces the default dictionary; passing null leaves Exceptions null.
            this.Exceptions = exceptions;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public BatchException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchException"/> class.
        /// </summary>
        /// <param name="innerException">The inner exception.</param>
        public BatchException(string message, Exception innerException)
            : base(message, innerException)
        {
            // The inner exception is filed under the empty key because no item name is known.
            this.Exceptions.Add(string.Empty, innerException);
        }
    }
}
