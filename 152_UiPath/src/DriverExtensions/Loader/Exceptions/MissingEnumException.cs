namespace UiPath.DriverExtensions.Loader.Exceptions
{
    using System;

    /// <summary>
    /// Missing enum exception.
    /// </summary>
    public class MissingEnumException : Exception
    {
        /// <summary>
        /// Error message.
        /// </summary>
        protected string _message;

        /// <summary>
        /// Initializes a new instance of the <see cref="MissingEnumException"/> class.
        /// </summary>
        public MissingEnumException(string message)
        {
            this._message = message;
        }

        /// <summary>
        /// Exception message.
        /// </summary>
        public override string Message
        {
            get
            {
                return this._message;
            }
        }
    }
}
