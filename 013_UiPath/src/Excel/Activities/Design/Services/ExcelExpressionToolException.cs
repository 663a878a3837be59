/*
 * Defines the exceptions of the Excel expression tool. WrongSession and WrongVersion derive from
 * ExcelExpressionToolException, so a catch of the base type also takes them; GetSelection
 * therefore catches the wrong-session case first and answers it with its own status. All three are
 * marked serializable and keep the protected serialization constructor that binary serialization
 * calls.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Excel.Activities.Design.Services
{
    [Serializable]
    public class ExcelExpressionToolException : Exception
    {
        public ExcelExpressionToolException()
        {
        }

        public ExcelExpressionToolException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure; GetSelection reads a COMException found here to report its
        /// HResult.
        /// </summary>
        public ExcelExpressionToolException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ExcelExpressionToolException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class ExcelExpressionWrongSessionException : ExcelExpressionToolException
    {
        public ExcelExpressionWrongSessionException()
        {
        }

        public ExcelExpressionWrongSessionException(string message)
            : base(message)
        {
        }

        protected ExcelExpressionWrongSessionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class ExcelExpressionWrongVersionException : ExcelExpressionToolException
    {
        public ExcelExpressionWrongVersionException()
        {
        }

        public ExcelExpressionWrongVersionException(string message)
            : base(message)
        {
        }

        protected ExcelExpressionWrongVersionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
