/*
 * Expression tool that never selects anything: each OpenSession returns a fresh GUID, GetSelection
 * echoes the session id with the Cancel status, Ping always succeeds and Quit does nothing.
 */
using System;
using System.Collections.Generic;
using UiPath.Activities.Contracts.Services;

namespace UiPath.Excel.Activities.Design.Services
{
    internal class ExternalExpressionToolCanceled : ExternalExpressionTool
    {
        public override string OpenSession(Dictionary<string, string> sessionData)
        {
            return Guid.NewGuid().ToString();
        }

        public override Dictionary<string, string> GetSelection(string sessionId)
        {
            // Any session id, known or not, gets the same cancel reply.
            return new Dictionary<string, string>
            {
                { ExcelExpressionTool.SessionIdKey, sessionId },
                { ExcelExpressionTool.ResponseStatusKey, ExcelExpressionTool.ResponseCancel }
            };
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
