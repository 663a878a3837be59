/*
 * Describes a legacy-protocol failure and writes it as a small XML body with its HTTP status, and
 * every such body also carries the restart warning in a comments element.
 */
using System.Text;
using System.Xml;
using Microsoft.AspNetCore.Http;

namespace UiPath.Orchestrator.NuGet3.Server.BackwardsCompatibility
{
    internal sealed class Error
    {
        public const string RestartYourRobotWarning = "NuGet v2 server protocol is no longer supported by UiPath Orchestrator. Please restart your robot to switch to V3 protocol feeds";

        public Error(int statusCode, string errorCode, string errorMessage)
        {
            StatusCode = statusCode;
            Code       = errorCode;
            Message    = errorMessage;
        }

        public int StatusCode { get; }

        public string Code { get; }

        public string Message { get; }

        /// <summary>
        /// Builds the whole document in memory before touching the response. For example,
        /// FeedNotFound yields an error element with statusCode 404 and code, message and comments
        /// children.
        /// </summary>
        public Task WriteAsync(HttpContext httpContext)
        {
            var sb = new StringBuilder();
            // A StringBuilder writer would declare utf-16, but the body is sent as UTF-8.
            using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("error");
                writer.WriteAttributeString("statusCode", StatusCode.ToString());
                writer.WriteElementString("code", Code);
                writer.WriteElementString("message", Message);
                writer.WriteElementString("comments", RestartYourRobotWarning);
                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Flush();

                // Status and content type are set before the body is written, because the response
                // headers go out with the first write.
                httpContext.Response.StatusCode  = StatusCode;
                httpContext.Response.ContentType = "application/xml";
                return httpContext.Response.WriteAsync(sb.ToString());
            }
        }
    }
}
