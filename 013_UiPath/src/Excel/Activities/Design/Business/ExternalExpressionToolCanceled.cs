/*
 * Expression tool that ends every session as cancelled. OpenSession returns a fresh GUID,
 * GetSelection answers Cancel for whatever id it gets, Ping is always true and Quit does nothing.
 * ExcelExpressionTool.CreateCancelTool returns this type.
 */
using System;
using System.Collections.Generic;

using UiPath.Activities.Contracts.Services;


namespace UiPath.Excel.Activities.Design.Business
{
    internal class ExternalExpressionToolCanceled : ExternalExpressionTool
    {
        public override string OpenSession(Dictionary<string, string> sessionData)
        {
            return Guid.NewGuid().ToString();
        }

        public override Dictionary<string, string> GetSelection(string sessionId)
        {
            // These literals must stay equal to ExcelExpressionTool's SessionIdKey,
            // ResponseStatusKey and ResponseCancel values, or callers will not recognize the
            // reply.
            return new Dictionary<string, string> { { "SessionId", sessionId }, { "ResponseStatus", "Cancel" } };
        }

        public override bool Ping(string sessionId)
        {
            return true;
        }

        public override void Quit()
        {
        }
    }
}
