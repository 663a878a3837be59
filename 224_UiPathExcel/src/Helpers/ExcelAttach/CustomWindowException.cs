/*
 * Exception raised when the hidden helper window cannot be set up; it carries a message, an inner
 * exception or both, and supports serialization.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Excel.Helpers.ExcelAttach
{
    [Serializable]
    public class CustomWindowException : Exception
    {
        public CustomWindowException(string message) : base(message) { }
        /// <summary>
        /// This overload reuses the inner exception's message as its own.
        /// </summary>
        public CustomWindowException(Exception innerException) : base(innerException.Message, innerException) { }
        public CustomWindowException(string message, Exception innerException) : base(message, innerException) { }
        protected CustomWindowException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
