/*
 * Exception type for Excel expression tool failures, such as a failed add-in connection or an
 * unusable indication scope. GetSelection turns it into an Error response, adding the HResult when
 * the inner exception is a COMException.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Excel.Activities.Design.Business
{
    /// <summary>
    /// Provides the standard constructors, including the serialization constructor required by
    /// [Serializable].
    /// </summary>
    [Serializable]
    public class ExcelExpressionToolException : Exception
    {
        public ExcelExpressionToolException()
        {
        }

        public ExcelExpressionToolException(string message) : base(message)
        {
        }

        public ExcelExpressionToolException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ExcelExpressionToolException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
