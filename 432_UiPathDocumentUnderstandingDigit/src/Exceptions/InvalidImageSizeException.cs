using System;

namespace UiPath.DocumentUnderstanding.Digitizer.Exceptions
{
    /// <summary>
    /// An input image is too small or too large to be digitized.
    /// </summary>
    public class InvalidImageSizeException : Exception
    {
        public InvalidImageSizeException(string message) : base(message)
        {
        }
    }
}
