/*
 * Writes an exception to a text writer as user-facing text, with a layout chosen by the exception
 * type. HTTP and server-operation failures go through TryBuildFriendlyServerErrorMessage, which
 * tries to read a "message" field from a JSON server body and falls back to the raw body if
 * parsing fails. Command exceptions print only their message unless they ask for details. Any
 * other exception is printed in full with ToString.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;

using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using UiPath.CommandLine.Core.Exceptions;
using Resources = UiPath.CommandLine.Core.Properties.UiPath_Extensions_CommandLine_Core;

namespace UiPath.CommandLine.Core.Utils
{
    public static class ExceptionFormatter
    {
        public static void WriteExceptionToStream(Exception e, TextWriter textWriter)
        {
            switch (e)
            {
                case HttpOperationException ex:
                    // The exception's own message comes before the friendly text. The inner
                    // exception is passed as null, so neither branch adds any stack-trace text.
                    textWriter.WriteLine(
                        Resources.CliFailedToRunCommand,
                        ex.Message + " " + TryBuildFriendlyServerErrorMessage(ex.Response.Content, ex.Response.StatusCode, ex.Request.RequestUri.AbsoluteUri, null));
                    return;

                case ServerOperationFailedException ex:
                    textWriter.WriteLine(
                        Resources.CliFailedToRunCommand,
                        TryBuildFriendlyServerErrorMessage(ex.ServerMessage, ex.StatusCode, ex.RequestUrl, ex.InnerException));
                    return;

                case CommandException ex:
                    textWriter.WriteLine(Resources.CliFailedToRunCommand, e.Message);
                    // When LogDetails is false, only the one-line message is written. Otherwise
                    // the stack trace and the whole inner-exception chain follow.
                    if (!ex.LogDetails)
                    {
                        return;
                    }

                    textWriter.WriteLine(Resources.StackTrace + Environment.NewLine + e.StackTrace);
                    // Reassigning e walks the chain, so each inner exception is written once with
                    // ToString, outermost first.
                    while (e.InnerException != null)
                    {
                        e = e.InnerException;
                        textWriter.WriteLine(e.ToString());
                    }

                    return;

                default:
                    textWriter.WriteLine(e.ToString());
                    return;
            }
        }

        public static string TryBuildFriendlyServerErrorMessage(
            string serverMessage,
            HttpStatusCode? statusCode,
            string requestUrl,
            Exception innerException,
            bool skipStackTrace = true)
        {
            try
            {
                // Parsing throws on a null body, plain text or a JSON array, and that sends
                // control to the fallback. An object with no "message" key gives null, and that
                // slot becomes empty text.
                JToken message = JObject.Parse(serverMessage)["message"];
                return string.Concat(
                       new[]
                       {
                           message?.ToString(),
                           Environment.NewLine,
                           string.Format(Resources.CliFailedToRunOrchestratorCommand, requestUrl.WrapPii(), statusCode),
                           Environment.NewLine,
                           string.Format(Resources.CliFailedToRunCommandServerResponse, serverMessage.WrapPii()),
                           Environment.NewLine,
                           skipStackTrace
                               ? string.Empty
                               : Environment.NewLine + innerException?.ToString().WrapPii()
                       });
            }
            catch (Exception)
            {
                // The fallback keeps the raw body and appends the inner exception whatever
                // skipStackTrace says. A null inner exception adds nothing to the concatenation.
                return serverMessage.WrapPii() +
                       Environment.NewLine +
                       string.Format(Resources.CliFailedToRunOrchestratorCommand, requestUrl.WrapPii(), statusCode) +
                       Environment.NewLine +
                       Environment.NewLine +
                       innerException?.ToString().WrapPii();
            }
        }
    }
}
