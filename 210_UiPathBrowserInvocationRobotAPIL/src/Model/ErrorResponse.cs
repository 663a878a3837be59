/*
 * Carries only an exception's message, so handlers can return it as a JSON error body.
 */
using System;

namespace UiPath.BrowserInvocation.RobotAPI.Listener.Model
{
    public class ErrorResponse
    {
        public string Error { get; private set; }

        public ErrorResponse(Exception e)
        {
            Error = e.Message;
        }
    }
}
