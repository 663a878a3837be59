/*
 * Turns a licensing server HTTP response into a normal return or a CustomCommunicationException
 * carrying an OperationStatus. A 200 response passes only after its content type is checked, and
 * four status codes map straight to fixed statuses. Any other code has its body parsed as a
 * ServerResponse, whose ErrorCode is matched by name against ServerErrorCode and translated
 * through ToOperationStatus. Exceptions raised inside the switch that are not LicenseException are
 * logged and rewrapped as GenericServerError, with the original exception attached.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.Models;
using UiPath.Licensing.Library.Core.OperationStatus;

namespace UiPath.Licensing.Library.Core
{
    internal static class HttpStatusInterpreter
    {
        /// <summary>
        /// Compared with string.Equals against MediaType, so the match is exact and case-sensitive,
        /// and parameters such as charset do not take part in it.
        /// </summary>
        private const string AcceptedContentType = "application/json";

        public static async Task EnsureSuccessStatusCodeAsync(HttpResponseMessage message, ILicenseLibraryLogger logger)
        {
            // Only 200 is treated as success. Any other code, including other 2xx codes, falls
            // through to the switch below and ends in an exception.
            if (message.StatusCode == HttpStatusCode.OK)
            {
                await CheckContent(message, logger);
                return;
            }

            try
            {
                switch (message.StatusCode)
                {
                    case HttpStatusCode.ServiceUnavailable:
                        throw new CustomCommunicationException(Core.OperationStatus.OperationStatus.ServerDown, message);
                    case HttpStatusCode.GatewayTimeout:
                        throw new CustomCommunicationException(Core.OperationStatus.OperationStatus.ServerTimeout, message);
                    case HttpStatusCode.InternalServerError:
                        throw new CustomCommunicationException(Core.OperationStatus.OperationStatus.GenericServerError, message);
                    case HttpStatusCode.ProxyAuthenticationRequired:
                        throw new CustomCommunicationException(Core.OperationStatus.OperationStatus.ProxyAuthenticationError, message);
                    default:
                        // An error body whose ErrorCode reads ERR103 parses to
                        // ServerErrorCode.ERR103 and is thrown as LicenseNotFound. A body that is
                        // not JSON makes the deserializer throw, and the catch below turns that
                        // into GenericServerError.
                        var responseContent = await message.Content.ReadAsStringAsync();
                        if (responseContent == null)
                        {
                            throw new CustomCommunicationException(Core.OperationStatus.OperationStatus.GenericServerError, message);
                        }

                        // TypeNameHandling.None stops Newtonsoft from creating whatever types are
                        // named inside the payload.
                        var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None };
                        var response = JsonConvert.DeserializeObject<ServerResponse>(responseContent, settings);
                        if (response?.ErrorCode == null)
                        {
                            throw new CustomCommunicationException(Core.OperationStatus.OperationStatus.GenericServerError, message);
                        }

                        // The string must match a ServerErrorCode member name. A name that matches
                        // no member gives UnknownServerErrorCode.
                        if (Enum.TryParse(response.ErrorCode, out ServerErrorCode errorCodeEnum))
                        {
                            throw new CustomCommunicationException(errorCodeEnum.ToOperationStatus(), message);
                        }

                        throw new CustomCommunicationException(Core.OperationStatus.OperationStatus.UnknownServerErrorCode, message);
                }
            }
            catch (Exception ex) when (ex is not LicenseException)
            {
                // The filter lets LicenseException subclasses thrown above pass through unchanged.
                // Anything else, such as a failed body read, is logged here before being wrapped.
                logger.Error("Unexpected exception:", ex);
                throw new CustomCommunicationException(Core.OperationStatus.OperationStatus.GenericServerError, message, ex);
            }
        }

        /// <summary>
        /// Passes when there is no content or no Content-Type header. Otherwise any media type
        /// other than application/json is logged with part of the body and rejected.
        /// </summary>
        private static async Task CheckContent(HttpResponseMessage message, ILicenseLibraryLogger logger)
        {
            if (message.Content?.Headers.ContentType != null &&
                !message.Content.Headers.ContentType.MediaType.Equals(AcceptedContentType))
            {
                var content = await message.Content.ReadAsStringAsync();
                // Logs at most the first 1024 characters of the body. A 300-character body is
                // logged whole.
                logger.Error($"Unexpected content: {content?.Substring(0, Math.Min(1024, content.Length))}");

                throw new CustomCommunicationException(Core.OperationStatus.OperationStatus.GenericServerError, message);
            }
        }
    }
}
