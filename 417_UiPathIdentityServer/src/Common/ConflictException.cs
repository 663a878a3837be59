namespace UiPath.IdentityServer.Common
{
    using System;

    /// <summary>
    /// Exception for describing that an entity already exists.
    /// </summary>
    public class ConflictException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConflictException" /> class with a specified error message.
        /// </summary>
        public ConflictException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConflictException" /> class with a specified error message and a
        /// reference to the inner exception that is the cause of this exception.
        /// </summary>
        public ConflictException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
