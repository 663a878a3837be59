using System;

namespace UiPath.DocumentUnderstanding.Digitizer.Exceptions
{
    /// <summary>
    /// A PDF document could not be opened or read.
    /// </summary>
    public class PdfException : Exception
    {
        public PdfException(string message) : base(message)
        {
        }

        public PdfException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
