using System;

namespace UiPath.DocumentUnderstanding.Digitizer.Exceptions
{
    /// <summary>
    /// The document is protected and the password given (if any) opens it neither as user nor as owner.
    /// </summary>
    public class PdfIncorrectPasswordException : PdfException
    {
        public PdfIncorrectPasswordException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
