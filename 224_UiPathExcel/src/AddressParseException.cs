/*
 * The exception carries the address text that failed to parse, alongside the message. Only code in
 * this assembly can raise it, through the internal constructor.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Excel
{
    [Serializable]
    public class AddressParseException : Exception
    {
        internal AddressParseException(string message, string address) : base(message)
        {
            Address = address;
        }

        protected AddressParseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public string Address { get; private set; }
    }
}
