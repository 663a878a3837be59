using System;

namespace UiPath.Vision.OCR
{
    /// <summary>
    /// An OCR failure with its result code; without a message the message is the code's name, so
    /// the code survives a trip through a service fault.
    /// </summary>
    [Serializable]
    public class OCRException : Exception
    {
        public OCRResultCode ResultCode { get; }

        public OCRException(OCRResultCode resultCode)
            : base(resultCode.ToString())
        {
            ResultCode = resultCode;
        }

        public OCRException(OCRResultCode resultCode, string message)
            : base(message)
        {
            ResultCode = resultCode;
        }

        public OCRException(OCRResultCode resultCode, Exception innerException)
            : base(resultCode.ToString(), innerException)
        {
            ResultCode = resultCode;
        }
    }
}
