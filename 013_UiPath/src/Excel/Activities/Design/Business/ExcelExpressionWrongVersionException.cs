/*
 * Subtype of ExcelExpressionToolException for a version mismatch. If it is raised inside
 * GetSelection, the base-type handler reports it as Error.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.Excel.Activities.Design.Business
{
    [Serializable]
    public class ExcelExpressionWrongVersionException : ExcelExpressionToolException
    {
        public ExcelExpressionWrongVersionException()
        {
        }

        public ExcelExpressionWrongVersionException(string message) : base(message)
        {
        }

        protected ExcelExpressionWrongVersionException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
