// Stand-in for the licensing client's results: a call either succeeds with its value or fails with
// the licensing error (its code and message).
using System;

namespace UiPath.Licensing
{
    public class LicenseUiPathException : Exception
    {
        public LicenseUiPathException(int errorCode, string message, Exception innerException = null)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }

    public class LicenseResult<T>
    {
        public LicenseResult(T value)
        {
            Value = value;
            Success = true;
        }

        public LicenseResult(LicenseUiPathException error)
        {
            Error = error;
            Success = false;
        }

        public bool Success { get; }

        public T Value { get; }

        public LicenseUiPathException Error { get; }
    }
}
