/*
 * The exception carries the number of the CSV line that failed, alongside the message. Only code
 * in this assembly can raise it, through the internal constructor.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Excel
{
    [Serializable]
    public class CsvParseException : Exception
    {
        internal CsvParseException(string message, int lineNo) : base(message)
        {
            FailedLine = lineNo;
        }

        protected CsvParseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public int FailedLine { get; private set; }
    }
}
