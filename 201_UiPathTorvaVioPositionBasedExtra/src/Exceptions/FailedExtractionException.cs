/*
 * Exception type for failed extraction; its three constructors pass an optional message and inner
 * exception straight to the base Exception.
 */
using System;

namespace UiPath.TorvaVio.PositionBasedExtraction.Exceptions
{
    [Serializable]
    internal class FailedExtractionException : Exception
    {
        public FailedExtractionException() {
        }

        public FailedExtractionException(string message) : base(message) {
        }

        public FailedExtractionException(string message, Exception innerException) : base(message, innerException) {
        }
    }
}
