/*
 * Serializable exception for PDF optimization failures, with the three usual constructors: empty,
 * message only, and message with an inner exception.
 */
using System;

namespace UiPath.TorvaVio.PDF.Optimization.Exceptions
{
    [Serializable]
    class PdfOptimizationFailedException : Exception
    {
        public PdfOptimizationFailedException()
        {
        }

        public PdfOptimizationFailedException(string message) : base(message)
        {
        }

        public PdfOptimizationFailedException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
