/*
 * The single error type JwtTokenParser throws for a null request, a missing or unreadable token, a
 * missing required claim, or a bad claim value.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Platform.Service.CISJwtTokenParser
{
    [Serializable]
    public class JwtTokenException : Exception
    {
        public JwtTokenException(string message, Exception innerException)
        : base(message, innerException)
        {
        }

        public JwtTokenException(string message)
        : base(message)
        {
        }

        public JwtTokenException()
        {
        }

        protected JwtTokenException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
