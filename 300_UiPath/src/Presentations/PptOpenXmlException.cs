using System;
using System.Runtime.Serialization;

namespace UiPath.Presentations
{
    /// <summary>
    /// Raised when a presentation file read through the Open XML SDK lacks what an operation needs.
    /// </summary>
    [Serializable]
    public class PptOpenXmlException : Exception
    {
        public PptOpenXmlException(string message)
            : base(message)
        {
        }

        public PptOpenXmlException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected PptOpenXmlException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
