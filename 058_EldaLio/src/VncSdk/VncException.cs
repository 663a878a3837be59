/*
 * Exception that carries an error code and names the calling function alongside that code in its
 * message.
 */
using System;

namespace EldaLio.VncSdk
{
    [CLSCompliant(true)]
    public sealed class VncException : Exception
    {
        public string ErrorCode { get; }

        /// <summary>
        /// Only this assembly can construct it; for function F and code C, Message is "Error in F:
        /// C".
        /// </summary>
        internal VncException(string code, string callingFunction)
            : base("Error in " + callingFunction + ": " + code)
        {
            ErrorCode = code;
        }

    }
}
