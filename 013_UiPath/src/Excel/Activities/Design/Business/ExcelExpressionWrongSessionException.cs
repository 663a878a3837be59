/*
 * Signals that the add-in rejected the session id. GetSelection catches it before its base type
 * and answers with a WrongSession status and no session id.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Excel.Activities.Design.Business
{
    [Serializable]
    public class ExcelExpressionWrongSessionException : ExcelExpressionToolException
    {
        public ExcelExpressionWrongSessionException()
        {
        }

        public ExcelExpressionWrongSessionException(string message) : base(message)
        {
        }

        protected ExcelExpressionWrongSessionException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
